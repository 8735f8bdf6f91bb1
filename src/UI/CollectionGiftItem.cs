/*
 * Shows one gift of a collection with its image, points, cost and a collected/total count, and
 * raises onPressed with the image's RectTransform and the gift when tapped.
 */
using System;
using Kiss.Config;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;

namespace Kiss.UI
{
    public class CollectionGiftItem : MonoBehaviour
    {
        [SerializeField]
        private RemoteRawImage _image;
        [SerializeField]
        private GameObject _heartIcon;
        [SerializeField]
        private Text _heartCaption;
        [SerializeField]
        private GameObject _starIcon;
        [SerializeField]
        private Text _starCaption;
        [SerializeField]
        private Text _costCaption;
        [SerializeField]
        private Text _collectedCountText;

        private CollectionGift _gift;
        public event Action<RectTransform, CollectionGift> onPressed;

        public void Initialize(CollectionGift gift, uint collectedCount)
        {
            // A null gift leaves the item as it was, and a press then sends the previously set
            // gift.
            if (gift == null)
                return;

            // The image is loaded only when the gifts config exists.
            if (GameConfig.instance.gifts != null)
            {
                _image.Load(GameConfig.instance.gifts.GetGiftImageUrl(gift.giftId.ToString()));
            }
            // Collection gifts always show the heart counter and never the star.
            _heartIcon.SetActive(true);
            _starIcon.SetActive(false);
            _heartCaption.text = gift.points.ToString();
            _costCaption.text = gift.cost.ToString();
            // Collected count over the gift's count, e.g. 3 of 10 shows "3/10".
            _collectedCountText.text = collectedCount + "/" + gift.count;
            _gift = gift;
        }

        public void OnPressed()
        {
            if (onPressed != null)
                onPressed(_image.rectTransform, _gift);
        }
    }
}
