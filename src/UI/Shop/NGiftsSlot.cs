/*
 * Configures one shop button that sells a batch of gifts. Initialize picks the visual style for
 * the gift type and shows the total points and total cost, both scaled by target count and gift
 * count. It then rewires the buy button so that it reports the gift count through onNGiftsPressed.
 * Awake caches the points text's RectTransform, and Initialize writes the style's offset to it, so
 * Awake must run before Initialize.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Kiss.UI.Shop
{
    public class NGiftsSlot : MonoBehaviour
    {
        [Serializable]
        public class SlotTypes
        {
            public GiftType giftType;
            public Sprite icon;
            public Vector2 textOffset;
            public Color32 textColor;
        }
        
        public enum GiftType
        {
            League,
            Clan,
            Event,
            Role1,
            Role2,
            Role3,
            Role4,
        }
        
        public Action<uint> onNGiftsPressed;
        
        [SerializeField] private List<SlotTypes> _slotTypes;
        
        [SerializeField] private ImageEx _pointsIcon;
        
        [SerializeField] private Button _buyButton;
        
        [SerializeField] private Text _pointsTxt;
        [SerializeField] private Text _buyButtonTxt;
        [SerializeField] private Text _giftsCost;
        
        private RectTransform _pointsRect;

        public void Initialize(GiftType giftType, ulong points, ulong cost, int numOfTargets, uint giftsAmount)
        {
            // If no entry in _slotTypes has this type, the method returns before touching any text
            // or the button, so the previous display and listener stay as they were.
            var slot = _slotTypes.Find(x => x.giftType == giftType);
            if (slot == null)
                return;
            _pointsIcon.sprite = slot.icon;
            _pointsIcon.SetNativeSize();
            _pointsRect.anchoredPosition = slot.textOffset;
            _pointsTxt.color = slot.textColor;
            // Both totals are per-gift value × targets × gift count. For example, points 10 with 3
            // targets and 5 gifts gives 150, shown in short rounded form, while the cost line
            // shows the same kind of product with plain ToString.
            _pointsTxt.text = (points * (ulong)numOfTargets * giftsAmount).ToStringRoundShort();
            // The count is passed to GetString along with the default text, and the {amount}
            // placeholder in the result is then replaced with the gift count.
            _buyButtonTxt.text = LocalizationData.instance.GetString("n_gifts", "{amount} gifts", (long)giftsAmount).Replace("{amount}", giftsAmount.ToString());
            _giftsCost.text = (cost * (ulong)numOfTargets * giftsAmount).ToString();
            
            // Removing earlier listeners first means repeated Initialize calls leave a single
            // handler, bound to the latest giftsAmount.
            _buyButton.onClick.RemoveAllListeners();
            _buyButton.onClick.AddListener(() =>
            {
                if (onNGiftsPressed != null)
                    onNGiftsPressed(giftsAmount);
            });
            
        }
	
        private void Awake()
        {
            _pointsRect = _pointsTxt.GetComponent<RectTransform>();
        }
    }
}
