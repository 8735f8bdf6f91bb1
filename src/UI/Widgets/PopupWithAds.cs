/*
 * Arrow popup with a description and an optional rewarded-video button. Show picks an ad point
 * from the reward type and stores it for OnAdsButtonPressed, then places the popup using the
 * target's rect taken against the shared ScreenRect transform.
 */
using Kiss.Advertisement;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class PopupWithAds : PopupWithArrow
	{
		[SerializeField]
		private Text _description;

		[SerializeField]
		private GameObject _adsPanel;

		[SerializeField]
		private Button _adsButton;

		private string _adPoint;

		public void Show(Transform target, string text, AdsRewardType rewardType = AdsRewardType.none)
		{
			_description.text = text;
			_adPoint = GetAdPoint(rewardType);
			Advertising advertising = SingletonMonoBehaviour<Advertising>.instance;
			// The panel appears only for a real reward type whose ad point is active, and the
			// button stays disabled until a video ad is loaded.
			_adsPanel.SetActive(rewardType != AdsRewardType.none && advertising.IsAdPointActive(_adPoint));
			_adsButton.interactable = advertising.IsVideoAdsLoaded();
			Show((target as RectTransform).GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform));
		}

		public void OnAdsButtonPressed()
		{
			// Disabling the button first stops a second press from asking for another video before
			// the popup hides.
			_adsButton.interactable = false;
			SingletonMonoBehaviour<Advertising>.instance.ShowVideoAds(_adPoint);
			Hide();
		}

		private static string GetAdPoint(AdsRewardType rewardType)
		{
			switch (rewardType)
			{
				case AdsRewardType.kick:
					return "meta_hint_kick";
				case AdsRewardType.chance:
					return "meta_hint_chance";
				case AdsRewardType.wheelOfFortune:
					return "meta_hint_wheel";
				// Unlisted reward types, including none, get an empty ad point.
				default:
					return string.Empty;
			}
		}
	}
}
