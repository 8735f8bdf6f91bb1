/*
 * Holds the pack sprite and bonus sprite for each pack key in a ScriptableObject loaded lazily
 * from Resources, and answers lookups by key. In play mode, lookups use a dictionary built once
 * when instance first loads; outside play mode, they scan the serialized list directly.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mellemex.Utils;
using Kiss.Stats;

namespace Kiss.UI.CoinsStore
{
    public class BankPackIconsData : ScriptableObject
    {
        [Serializable]
        public class PackIcon
        {
            public int key;
            public SpriteRef spritePack;
            public SpriteRef spriteBonus;
        }
        public List<PackIcon> packIcons = new List<PackIcon>();

        static private BankPackIconsData _instance;

        /// <summary>
        /// Reading instance forces the load; the log line runs only when nothing was loaded yet.
        /// </summary>
        static public void Preload()
        {
            if (_instance == null)
                UnityEngine.Debug.Log("Preload bank icons: " + instance);
        }

        static public BankPackIconsData instance
        {
            get
            {
                if (_instance == null) {
                    // Dictionary.Add throws on a repeated key, so each key may appear only once in
                    // packIcons.
                    _instance = Resources.Load("BankPackIconsData") as BankPackIconsData;
                    _instance._cachedPackIcons.Clear();
                    foreach (var i in _instance.packIcons)
                        _instance._cachedPackIcons.Add(i.key, i);
                }
                return _instance;
            }
        }

        private Dictionary<int, PackIcon> _cachedPackIcons = new Dictionary<int, PackIcon>();

        public Sprite GetPackIcon(int iconKey)
        {
            if (!Application.isPlaying)
            {
                for (int i = 0; i < packIcons.Count; i++)
                {
                    if (packIcons[i].key == iconKey)
                    {
                        return packIcons[i].spritePack.sprite;
                    }
                }
            }
            else
            {
                PackIcon icon = null;
                if (_cachedPackIcons.TryGetValue(iconKey, out icon))
                {
                    return icon.spritePack.sprite;
                }
            }

            UnityEngine.Debug.Log("don't found pack icon in bank");
            return null;
        }

        /// <summary>
        /// Returns null whenever the player's christmasEnabled flag is set and for unknown keys;
        /// BankPack then falls back to a remote icon.
        /// </summary>
        public Sprite GetBonusIcon(int iconKey)
        {
            bool christmasEnabled = PlayerStats.readOnly.christmasEnabled;
            if (!Application.isPlaying)
            {
                for (int i = 0; i < packIcons.Count; i++)
                {
                    if (packIcons[i].key == iconKey)
                    {
                        return christmasEnabled ? null : packIcons[i].spriteBonus.sprite;
                    }
                }
            }
            else
            {
                PackIcon icon = null;
                if (_cachedPackIcons.TryGetValue(iconKey, out icon))
                {
                    return christmasEnabled ? null : icon.spriteBonus.sprite;
                }
            }

            UnityEngine.Debug.Log("don't found pack icon in bank");
            return null;
        }
    }
}
