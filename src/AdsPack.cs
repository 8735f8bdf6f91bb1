/*
 * Shows the coin amount for a rewarded video offer and opens the video for the "coins_store" ad
 * point; the button is enabled only if a video was loaded when Setup ran.
 */
using Kiss.Advertisement;
using Kiss.Config;
using Kiss.Statistics;
using Kiss.UI.Effects;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class AdsPack : ValidateMonoBehaviour
{
    [SerializeField] private Text _adsCoinsValue;
    [SerializeField] private Button _adsButton;

    public void Setup(int count)
    {
        _adsCoinsValue.text = count.ToString();
        _adsButton.interactable = Advertising.instance.IsVideoAdsLoaded();
    }

    public void OnAdsButtonPressed()
    {
        Advertising.instance.ShowVideoAds("coins_store");
    }
}
