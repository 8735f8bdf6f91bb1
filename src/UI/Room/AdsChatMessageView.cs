/*
 * Chat row that shows advert text and a button asking the advertising service for a video ad under
 * the "room_chat" placement. The button is enabled only if a video is already loaded when the row
 * is set up. It is enabled later when the loaded event fires while the row is active.
 */
using Kiss.Advertisement;
using Kiss.Room;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
    public class AdsChatMessageView : IScrollElementWidget
    {
        [SerializeField] public TextWithImages _text;
        [SerializeField] private Button _adsButton;

        public override void SetupData(IScrollElementData data)
        {
            // Rows are reused, so old listeners are cleared before one is added; without this, one
            // press could request several ads.
            _adsButton.onClick.RemoveAllListeners();
            _adsButton.onClick.AddListener(() =>
                {
                    SingletonMonoBehaviour<Advertising>.instance.ShowVideoAds("room_chat");
                }
            );
            _adsButton.interactable = SingletonMonoBehaviour<Advertising>.instance.IsVideoAdsLoaded();
            var messageData = data as AdsMessageData;
            // The data must be an AdsMessageData, because the cast result is used without a check.
            _text.textWithImages = messageData.text;
        }

        private void OnEnable()
        {
            SingletonMonoBehaviour<Advertising>.instance.onAdsVideoLoaded += OnAdsVideoLoaded;
        }

        private void OnDisable()
        {
            SingletonMonoBehaviour<Advertising>.instance.onAdsVideoLoaded -= OnAdsVideoLoaded;
        }

        private void OnAdsVideoLoaded()
        {
            _adsButton.interactable = true;
        }
    }
}
