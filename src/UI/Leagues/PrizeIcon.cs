/*
 * Displays one reward tile: an image loaded from a URL, plus an optional caption, remaining-time
 * and level texts, an optional action image and a rarity background. The string overload toggles
 * each text by whether its value is empty. The numeric overload first turns a finish timestamp and
 * a level into those strings, then delegates to the string overload.
 */
using System;
using Kiss.Config;
using Kiss.Player;
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Leagues
{
    public class PrizeIcon : ValidateMonoBehaviour
    {
        [SerializeField]
        private Text _caption = null;
        [SerializeField]
        private TextWithImages _time = null;
        [SerializeField]
        private Text _level = null;

        [SerializeField]
        private RemoteRawImage _image = null;
        [SerializeField]
        private RemoteRawImage _actionImage = null;
        [SerializeField]
        private ImageEx _rarityBg = null;

        public RemoteRawImage image
        {
            get
            {
                return _image;
            }
        }

        public void Initialize(string caption, string imageUrl, string actionUrl = "", string time = "", string level = "", uint rarity = 0)
        {
            if (this._caption != null)
            {
                // Each optional element is hidden when its text is empty, so a reused tile drops
                // values from its previous use.
                this._caption.gameObject.SetActive(!string.IsNullOrEmpty(caption));
                this._caption.text = caption;
            }

            if (this._time != null)
            {
                this._time.gameObject.SetActive(!string.IsNullOrEmpty(time));
                this._time.textWithImages = time;
            }

            if (this._level != null)
            {
                this._level.gameObject.SetActive(!string.IsNullOrEmpty(level));
                this._level.text = level;
            }

            this._image.Load(imageUrl);

            InitializeRarity(rarity);

            if (this._actionImage == null)
            {
                return;
            }

            // The numeric overload always passes an empty action URL, so tiles built through it
            // never show the action image.
            if (string.IsNullOrEmpty(actionUrl))
            {
                _actionImage.gameObject.SetActive(false);
            }
            else
            {
                _actionImage.gameObject.SetActive(true);
                _actionImage.Load(actionUrl);
            }
        }

        public void Initialize(string caption, string imageUrl, long finishTime, int level, uint rarity = 0)
        {
            string duration = String.Empty;
            // Seconds left are the finish timestamp minus now in Unix seconds: a finish one hour
            // ahead gives 3600, shown after a ":time:" marker, while a past or zero finishTime
            // leaves the time text hidden.
            long leftSeconds = finishTime - ((DateTime.Now).ConvertToUnixTimestamp());
            if (leftSeconds > 0)
            {
                duration = ":time: {time}".Replace("{time}", TimeSpan.FromSeconds(leftSeconds).FormatTimeLeft());
            }

            string levelCaption = String.Empty;
            // A level of 0 or below gives no level text; level 3 gives the localized pattern with
            // {value} replaced by 3.
            if (level > 0)
            {
                levelCaption = LocalizationData.instance.GetString("unity_reward_level", "level {value}").Replace("{value}", level.ToString());
            }

            Initialize(caption, imageUrl, string.Empty, duration, levelCaption, rarity);
        }

        public void InitializeRarity(uint rarity)
        {
            if (_rarityBg == null)
            {
                return;
            }

            // Rarity 0 hides the background. If no rarity entry matches, the sprite is left
            // unchanged, so a reused tile keeps its previous sprite.
            _rarityBg.gameObject.SetActive(rarity != 0);

            FrameRarityData.RarityInfo rarityInfo = FrameRarityData.instance.rarityData.Find(x => x.id == rarity);

            if (rarityInfo != null)
            {
                _rarityBg.sprite = rarityInfo.frame;
            }
        }
    }
}
