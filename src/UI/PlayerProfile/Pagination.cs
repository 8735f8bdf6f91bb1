/*
 * Shows a clan's league participation: a localized title with the league name, a countdown to the
 * end time, a cup image and a count, with text alignment set by style. Awake must cache the
 * sibling Timer before SetData sets the Timer's end time and formatter.
 */
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.PlayerProfile
{
	public class ClanLeaguesInfoViewData
	{
		public string nameGenitiveCase;
		public System.DateTime endTime;
		public ulong count;
		public string cupImageUrl;
		public LeaguesInfoViewStyle style;
	}
	public class ClanLeaguesInfoView : MonoBehaviour
	{
		[SerializeField]
		Text _titleText;
		[SerializeField]
		Text _timerText;
		[SerializeField]
		RemoteRawImage _cupImage;
		[SerializeField]
		Text _countTitleText;
		[SerializeField]
		Text _countText;

		Timer _timerComponent;


		public void SetData(ClanLeaguesInfoViewData data)
		{
			_titleText.text = LocalizationData.instance.GetString("clan_participate_in", "Clan participate in") + " " + data.nameGenitiveCase;
			_countTitleText.text = LocalizationData.instance.GetString("clan_have", "Clan have");
			_timerComponent.endTime = data.endTime;
			// Builds the countdown from the parts that are above zero, separated by spaces.
			// Seconds are left out while at least a day remains. With labels d, h, m and s, 1 day
			// 2 hours 0 minutes 30 seconds gives "1d. 2h.", 5 minutes 7 seconds gives "5m. 7s.",
			// and a zero span gives an empty string.
			_timerComponent.onTimeConvert = (span) => 
				{
					string text = string.Empty;
					if (span.Days > 0)
					{
						text += span.Days + LocalizationData.instance.GetString("day_short", "d") + ".";
					}
					if (span.Hours > 0)
					{
						text += (text.Length > 0 ? " " : string.Empty) + span.Hours + LocalizationData.instance.GetString("hour_short", "h") + ".";
					}
					if (span.Minutes > 0)
					{
						text += (text.Length > 0 ? " " : string.Empty) + span.Minutes + LocalizationData.instance.GetString("min_short", "m") + ".";
					}
					if (span.Seconds > 0 && span.Days <= 0)
					{
						text += (text.Length > 0 ? " " : string.Empty) + span.Seconds + LocalizationData.instance.GetString("sec_short", "s") + ".";
					}
				return text;
				};
			_countText.text = data.count.ToString();
			_cupImage.Load(data.cupImageUrl);
			SetStyle(data.style);
		}

		void Awake()
		{
			_timerComponent = GetComponent<Timer>();
		}

		void SetStyle(LeaguesInfoViewStyle style)
		{
			// Styles other than Single and Multiple leave the alignment unchanged.
			switch (style)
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
