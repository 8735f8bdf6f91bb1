/*
 * Fills a league info panel with a localized participation title, a countdown, a count and a
 * remotely loaded cup image, with text alignment chosen by style. SetData reuses the Timer
 * component found in Awake, giving it the end time and a formatter for the remaining span, so
 * Awake must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Utils;

namespace Kiss.UI.PlayerProfile
{
    /// <summary>
    /// Plain data holder that LeaguesInfoView.SetData copies into its text, timer and image
    /// components.
    /// </summary>
    public class LeaguesInfoViewData
    {
        public string title;
        public string nameGenitiveCase;
        public DateTime endTime;
        public ulong count;
        public string cupImageUrl;
        public LeaguesInfoViewStyle style;
    }

    public class LeaguesInfoView : MonoBehaviour
    {
        [SerializeField] private Text _titleText;
        [SerializeField] private Text _timerText;
        [SerializeField] private RemoteRawImage _cupImage;
        [SerializeField] private Text _countTitleText;
        [SerializeField] private Text _countText;

        private Timer _timerComponent;

        public void SetData(LeaguesInfoViewData data, bool isMyProfile)
        {
            // The title joins the localized prefix and the league name in genitive form with a
            // single space.
            _titleText.text = (isMyProfile ? LocalizationData.instance.GetString("you_participate_in", "You participate in") : LocalizationData.instance.GetString("player_participate_in", "Player participate in")) + " " + data.nameGenitiveCase;
            _countTitleText.text = isMyProfile ? LocalizationData.instance.GetString("you_have","You have") : LocalizationData.instance.GetString("player_have", "Player have") + " ";
            _timerComponent.endTime = data.endTime;
            // The formatter adds parts only for non-zero units, joined by spaces, and adds seconds
            // only when under a day. With default strings, 1 day 2 h 0 m 30 s gives "1d. 2h." and
            // 45 s gives "45s.". A zero span gives an empty string.
            _timerComponent.onTimeConvert = (TimeSpan span) =>
            {
                string result = string.Empty;
                if(span.Days > 0)
                {
                    result = result + $"{span.Days}{LocalizationData.instance.GetString("day_short", "d")}.";
                }
                if(span.Hours > 0)
                {
                    result = result + (result.Length > 0 ? " " : string.Empty) + $"{span.Hours}{LocalizationData.instance.GetString("hour_short", "h")}.";
                }
                if(span.Minutes > 0)
                {
                    result = result + (result.Length > 0 ? " " : string.Empty) + $"{span.Minutes}{LocalizationData.instance.GetString("min_short", "m")}.";
                }
                if(span.Seconds > 0 && span.Days <= 0)
                {
                    result = result + (result.Length > 0 ? " " : string.Empty) + $"{span.Seconds}{LocalizationData.instance.GetString("sec_short", "s")}.";
                }
                return result;
            };
            _countText.text = data.count.ToString();
            _cupImage.Load(data.cupImageUrl);
            SetStyle(data.style);
        }

        #region MonoBehaviour
        private void Awake()
        {
            _timerComponent = GetComponent<Timer>();
        }
        #endregion

        private void SetStyle(LeaguesInfoViewStyle style)
        {
            // Style values other than Single and Multiple leave both alignments as they were.
            switch(style)
            {
                case LeaguesInfoViewStyle.Single:
                    _titleText.alignment = TextAnchor.MiddleCenter;
                    _timerText.alignment = TextAnchor.MiddleCenter;
                    break;
                case LeaguesInfoViewStyle.Multiple:
                    _titleText.alignment = TextAnchor.MiddleLeft;
                    _timerText.alignment = TextAnchor.MiddleLeft;
                    break;
            }
        }
    }
}
