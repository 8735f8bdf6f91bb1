/*
 * Scroll list row that shows up to one gift image per slot. Setting data resets every slot. For
 * GiftItemsRowData, it then loads each gift id's image URL from the game config into the matching
 * slot and activates only as many slots as there are ids.
 */
using Kiss.Config;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    public class GiftItemsRow : IScrollElementWidget
    {
        [SerializeField] private RemoteRawImage[] _giftImages = null;
        
        private IScrollElementData _data;
        
        public override void SetupData(IScrollElementData data)
        {
            _data = data;
            Setup();
        }
        
        private void Setup()
        {
            ClearCurrentImages();
            
            if (_data is GiftItemsRowData)
            {
                GiftItemsRowData data = (GiftItemsRowData) _data;
                
                // When the gifts config is null, no images load, but the slots are still shown or
                // hidden by the id count below.
                if(SingletonMonoBehaviour<GameConfig>.instance.gifts != null)
                    for (int i = 0; i < data.giftIds.Count; i++)
                        _giftImages[i].Load(SingletonMonoBehaviour<GameConfig>.instance.gifts.GetGiftImageUrl(data.giftIds[i].ToString()));

                for (int i = 0; i < _giftImages.Length; i++)
                    _giftImages[i].gameObject.SetActive(i < data.giftIds.Count);
            }
        }
        
        private void ClearCurrentImages()
        {
            foreach (var bonusImage in _giftImages)
                bonusImage.Reset();
        }
    }
}
