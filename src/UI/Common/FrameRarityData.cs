/*
 * Asset holding the sprites and text colour per rarity id, plus lookups of an item's rarity. The
 * asset is loaded lazily from Resources by name and cached in a static field. Rarity itself is not
 * stored here: both GetRarityOfGood overloads route by artifact type to a per-type method that
 * searches the matching inventory group in GameConfig. A result of 0 means no rarity, an unhandled
 * type, or a failed lookup.
 */
using Mellemex.Utils;
using System.Collections.Generic;
using UnityEngine;
using Kiss.Config;
using Artifact = Kiss.Artifacts.Artifact;

namespace Kiss.UI.Common
{
    public class FrameRarityData : ScriptableObject
    {
        /// <summary>
        /// Cached asset; reloaded on the next access while it is null.
        /// </summary>
        private static FrameRarityData _instance;

        /// <summary>
        /// Visuals for one rarity level, matched by id.
        /// </summary>
        [System.Serializable]
        public class RarityInfo
        {
            public int id;
            public Sprite flag;
            public Sprite frame;
            public Sprite dialogBg;
            public Sprite arrow;
            public Color32 textColor;
        }
        public List<RarityInfo> rarityData = new List<RarityInfo>();

        public static FrameRarityData instance
        {
            get
            {
                if (_instance == null)
                    _instance = Resources.Load("FrameRarityData") as FrameRarityData;

                return _instance;
            }
        }

        /// <summary>
        /// For inventory artifacts, using the artifact's id.
        /// </summary>
        public uint GetRarityOfGood(Artifact good)
        {
            if (good == null) return 0;

            if (good.type == Artifact.Type.Frames)
            {
                return GetFrameRarity(good.id);
            }
            else if (good.type == Artifact.Type.Hats)
            {
                return GetHatRarity(good.id);
            }
            else if (good.type == Artifact.Type.Icons)
            {
                return GetIconRarity(good.id);
            }
            // Types other than frames, hats and icons return 0 without logging.
            return 0;
        }

        /// <summary>
        /// For album goods, using artifactType and itemId in place of type and id.
        /// </summary>
        public uint GetRarityOfGood(Kiss.Albums.Good good)
        {
            if (good == null) return 0;

            if (good.artifactType == Artifact.Type.Frames)
            {
                return GetFrameRarity(good.itemId);
            }
            else if (good.artifactType == Artifact.Type.Hats)
            {
                return GetHatRarity(good.itemId);
            }
            else if (good.artifactType == Artifact.Type.Icons)
            {
                return GetIconRarity(good.itemId);
            }
            return 0;
        }

        /// <summary>
        /// Each missing step (inventory, frames group, item) logs an error and returns 0.
        /// </summary>
        public uint GetFrameRarity(string id)
        {
            var gameConfig = GameConfig.instance;
            if (gameConfig.inventory == null)
            {
                Debug.LogError("[FrameRarityData] Gameconfig.instance.inventory is null");
                return 0;
            }
            var itemGroup = gameConfig.inventory.framesGroup;

            if (itemGroup == null)
            {
                Debug.LogError("[FrameRarityData] frame inventory group is null");
                return 0;
            }
            var item = itemGroup.FindItem(id);

            if (item == null)
            {
                Debug.LogError("[FrameRarityData] relevant frame was not found");
                return 0;
            }
            return item.rarity;
        }

        /// <summary>
        /// Same lookup as GetFrameRarity against the hats group.
        /// </summary>
        public uint GetHatRarity(string id)
        {
            var gameConfig = GameConfig.instance;
            if (gameConfig.inventory == null)
            {
                Debug.LogError("[FrameRarityData] Gameconfig.instance.inventory is null");
                return 0;
            }
            var itemGroup = gameConfig.inventory.hatsGroup;

            if (itemGroup == null)
            {
                Debug.LogError("[FrameRarityData] hat inventory group is null");
                return 0;
            }
            var item = itemGroup.FindItem(id);

            if (item == null)
            {
                Debug.LogError("[FrameRarityData] relevant hat was not found");
                return 0;
            }
            return item.rarity;
        }

        /// <summary>
        /// Same lookup as GetFrameRarity against the icons group.
        /// </summary>
        public uint GetIconRarity(string id)
        {
            var gameConfig = GameConfig.instance;
            if (gameConfig.inventory == null)
            {
                Debug.LogError("[FrameRarityData] Gameconfig.instance.inventory is null");
                return 0;
            }
            var itemGroup = gameConfig.inventory.iconsGroup;

            if (itemGroup == null)
            {
                Debug.LogError("[FrameRarityData] icon inventory group is null");
                return 0;
            }
            var item = itemGroup.FindItem(id);

            if (item == null)
            {
                Debug.LogError("[FrameRarityData] relevant icon was not found");
                return 0;
            }
            return item.rarity;
        }
    }
}
