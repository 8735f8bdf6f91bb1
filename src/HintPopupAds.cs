/*
 * Adds an optional rewarded-video offer to the hint popup. Each time the hint is shown, the
 * serialized reward kind is mapped to an ad location name. The ad panel appears only if the
 * advertising singleton reports that location as active and the reward kind is not none. The
 * button is enabled only when a video is loaded. Pressing it requests a video for the same
 * location name.
 */
using UnityEngine;
using UnityEngine.UI;

public class HintPopupAds : Kiss.UI.HintPopup
{
	enum AdsReward
	{
		none,
		kick,
		chance,
		wheelOfFortune
	}

	[SerializeField]
	private AdsReward _adsReward;
	[SerializeField]
	private Button _adsButton;
	[SerializeField]
	private GameObject _adsPanel;

	public void OnAdsButtonPressed()
	{
		string locationEventName = string.Empty;
		switch (_adsReward) {
			case AdsReward.kick:
				locationEventName = "meta_hint_kick";
				break;
			case AdsReward.chance:
				locationEventName = "meta_hint_chance";
				break;
			case AdsReward.wheelOfFortune:
				locationEventName = "meta_hint_wheel";
				break;
		}
		// Disabled before the request so further taps send nothing more; only CheckAds, on the
		// next show, turns it back on.
		_adsButton.interactable = false;
		Mellemex.Utils.SingletonMonoBehaviour<Kiss.Advertisement.Advertising>.instance.ShowVideoAds(locationEventName);
	}

	protected override void SetHintCurrentAndVisible()
	{
		CheckAds();
		base.SetHintCurrentAndVisible();
	}

	private void CheckAds()
	{
		string locationEventName = string.Empty;
		switch (_adsReward) {
			case AdsReward.kick:
				locationEventName = "meta_hint_kick";
				break;
			case AdsReward.chance:
				locationEventName = "meta_hint_chance";
				break;
			case AdsReward.wheelOfFortune:
				locationEventName = "meta_hint_wheel";
				break;
		}
		_adsPanel.SetActive(Mellemex.Utils
			.SingletonMonoBehaviour<Kiss.Advertisement.Advertising>.instance.IsAdPointActive(locationEventName)
			&& _adsReward != AdsReward.none);
		_adsButton.interactable = Mellemex.Utils.SingletonMonoBehaviour<Kiss.Advertisement.Advertising>.instance.IsVideoAdsLoaded();
	}
}
