/*
 * Holds the sprites and emoji sprite paths that text can embed, stored as a ScriptableObject asset
 * loaded from Resources. The first read of instance loads the asset and fills two lookup
 * dictionaries: emojis keyed by the character string their hex id encodes, and images keyed by
 * their plain id. GetEmoji and GetImage use those dictionaries during play. Outside play mode they
 * scan the serialized lists, because the dictionaries may never have been filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Mellemex.Utils;
using Kiss.Statistics;

namespace Kiss.Utils
{
    public class TextImagesData : ScriptableObject
    {
        [Serializable]
        public class ImageData
        {
            public string id;
            public Sprite sprite;
            public Vector2 offset;
        }
        
        [Serializable]
        public class EmojiData
        {
            public string id;
            public string path;
        }

        private static TextImagesData _instance;
        /// <summary>
        /// Set before the load so that loading and filling the dictionaries run only on the first
        /// read of instance.
        /// </summary>
        private static bool _instanceValid;
        public float defaultFontSize = 18;

        public List<EmojiData> emojis = new List<EmojiData>();

        public List<ImageData> images = new List<ImageData>();

        private Dictionary<string, string> _cachedEmojis = new Dictionary<string, string>();

        private Dictionary<string, ImageData> _cachedImages = new Dictionary<string, ImageData>();
        
        public static TextImagesData instance
        {
            get
            {
                if (_instanceValid)
                {
                    return _instance;
                }
                
                PerformanceStatistics.instance.TrackLoadingTime("Beginning loading text images data");
                _instanceValid = true;
                _instance = Resources.Load("TextImagesData") as TextImagesData;
                
                PerformanceStatistics.instance.TrackLoadingTime("Loaded text images data");
                
                _instance._cachedEmojis.Clear();
                _instance._cachedImages.Clear();
                
                foreach (var data in _instance.emojis)
                {
                    // Dictionary.Add throws on a repeated key, so every converted emoji id and
                    // every image id must be unique in the asset.
                    _instance._cachedEmojis.Add(ConvertEmojiName(data.id), data.path);
                }

                foreach (var data in _instance.images)
                {
                    _instance._cachedImages.Add(data.id, data);
                }
                
                PerformanceStatistics.instance.TrackLoadingTime("Initialized text images cache");
                
                return _instance;
            }
        }

        public static void Preload()
        {
            if (_instance == null)
            {
                // Concatenating instance into the message runs the getter, and that is what
                // triggers the load; the log line itself is a side effect.
                Debug.Log("Preload text images:" + instance);
            }
        }

        public Sprite GetEmoji(string id)
        {
            string path = null;
            // The lookup key is the converted character string, not the hex id stored in the
            // asset.
            if (_cachedEmojis.TryGetValue(id, out path))
            {
                // Emoji paths are stored relative to the Emojis folder under Resources.
                return Resources.Load<Sprite>("Emojis/" + path);
            }

            if (!Application.isPlaying)
            {
                foreach (var data in emojis)
                {
                    if (ConvertEmojiName(data.id) == id)
                    {
                        return Resources.Load<Sprite>("Emojis/" + data.path);
                    }
                }
            }
            
            return null;
        }

        public ImageData GetImage(string id)
        {
            if (!Application.isPlaying)
            {
                foreach (var data in images)
                {
                    if (data.id == id)
                    {
                        return data;
                    }
                }
                return null;
            }
            
            ImageData data1 = null;
            if (_cachedImages.TryGetValue(id, out data1))
            {
                return data1;
            }
            
            return null;
        }
        
        /// <summary>
        /// Turns a dash-separated list of hex code points into the characters they name; for
        /// example "41-42" becomes "A" and "B", joined to "AB". A part that is not valid hex makes
        /// Convert.ToInt32 throw.
        /// </summary>
        private static string ConvertEmojiName(string inputString)
        {
            string[] strings = inputString.Split('-');
            for (int i = 0; i < strings.Length; i++)
            {
                strings[i] = char.ConvertFromUtf32(Convert.ToInt32(strings[i], 16));
            }
            
            return string.Join(string.Empty, strings);
        }
    }
}
