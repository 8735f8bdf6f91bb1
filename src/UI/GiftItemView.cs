/*
 * Shows one store gift: image, the counter for its kind (hearts, stars, clan points or role action
 * points), and either its free amount or its cost after a multiplier. Initialize skips a gift it
 * already shows and records the gift last. Action contest gifts get a role icon and caption, plus
 * a blocker when the gift's role is not the player's role in the action league. Taps, long presses
 * and blocker taps are passed out through the actions, the blocker one with the blocker's
 * RectTransform cached in Awake.
 */
using System;
using Kiss.Config;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;

namespace Kiss.UI
{
    public class GiftItemView : MonoBehaviour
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
        private GameObject _clanIcon;
        [SerializeField]
        private Text _clanCaption;
        [SerializeField]
        private ImageEx _roleIcon;
        [SerializeField]
        private Text _roleCaption;
        [SerializeField]
        private SpriteRef[] _roleType;
        /// <summary>
        /// Index 0 is the caption colour for most roles, index 1 the grey used for two of them.
        /// </summary>
        [SerializeField]
        private Color[] _roleCaptionColors = {Color.white, new Color(0.353f,0.353f,0.353f)};
        [SerializeField]
        private Transform _costParent;
        [SerializeField]
        private Text _costCaption;
        [SerializeField]
        private Text _amountCaption;
        [SerializeField]
        private Button _blocker;

        public Gift gift { get; private set; }

        public Action<GiftItemView> onPressed;
        public Action<GiftItemView> onLongPressed;
        public Action<GiftItemView, RectTransform> onBlockerPressed;

        private RectTransform _blockerRt;
    
        public RemoteRawImage image { get { return _image; }}

        public void Initialize(Gift gift, float costMultiplier, float pointsMultiplier, bool isMyStore = false)
        {
            // Skips work when the gift is null or is the gift already shown; the other arguments
            // are not checked, so new multipliers alone do not redraw.
            if (gift == null || this.gift == gift) return;

            _image.Load(gift.GetUrl(), 0.1f);

            // Ordinary gifts show the heart; contest, clan and action contest gifts each show
            // their own icon.
            _heartIcon.SetActive(!gift.isContestGift && !gift.isClanGift && !gift.isActionContestGift);
            _starIcon.SetActive(gift.isContestGift);
            _clanIcon.SetActive(gift.isClanGift);
            _roleIcon.gameObject.SetActive(gift.isActionContestGift);
            // Blocks the gift when it is for another role than the player's current one in the
            // action league.
            _blocker.gameObject.SetActive(gift.isActionContestGift && !(gift.roleId == ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.profile.actionState.roleIdInActionLeague));
            
            if (gift.isActionContestGift)
            {
                // Roles start at 1, so roleId 2 uses sprite index 1 and the grey caption.
                var number = gift.roleId - 1;
                _roleIcon.sprite = _roleType[number];
                if (number == 1 || number == 2)
                {
                    _roleCaption.color = _roleCaptionColors[1];
                }
                else
                {
                    var c = _roleCaptionColors[0];
                    _roleCaption.color = c;   
                }
            }
            
            // The points multiplier applies only to gifts with roleId 0, e.g. 10 points at 1.5
            // shows 15, while role gifts show raw points.
            var secondCounter = (uint)Mathf.RoundToInt(gift.roleId == 0 ? gift.points * pointsMultiplier : gift.points);
            
            _heartCaption.text = secondCounter.ToString();
            _starCaption.text = secondCounter.ToString();
            var roleCounter = gift.actionPoints;
            _roleCaption.text = roleCounter.ToString();
            // The player's own store uses selfClanPoints; the cast drops the fraction, so 7 × 1.5
            // shows 10.
            var clansCounter = (uint)((isMyStore ? gift.selfClanPoints : gift.clanPoints) * pointsMultiplier);
            _clanCaption.text = clansCounter.ToString();

            // Free gifts show an amount in place of the price, e.g. "3 pcs".
            if (gift.freeCount > 0)
            {
                _costParent.gameObject.SetActive(false);
                _amountCaption.gameObject.SetActive(true);
            }
            else
            {
                _costParent.gameObject.SetActive(true);
                _amountCaption.gameObject.SetActive(false);
            }

            if (gift.freeCount > 0)
                _amountCaption.text = gift.freeCount + " " + Kiss.Utils.LocalizationData.instance.GetString("gift_popup_txt_pieces", "pcs");
            else
                _costCaption.text = Mathf.RoundToInt(gift.cost * costMultiplier).ToString();

            // Recorded last so the same-gift check at the top only matches a gift that has been
            // fully drawn.
            this.gift = gift;
        }

        public void OnPressed()
        {
            if (onPressed != null)
                onPressed(this);
        }

        public void OnLongPressed()
        {
            if (onLongPressed != null)
                onLongPressed(this);
        }

        public void OnBlockerPressed()
        {
            if (onBlockerPressed != null)
                onBlockerPressed(this, _blockerRt);
        }

        /// <summary>
        /// Replaces the cost text with any string; a later Initialize with a new gift overwrites
        /// it.
        /// </summary>
        public void SetCostTextCaption(string txt)
        {
            _costCaption.text = txt;
        }
        
        private void Awake()
        {
            // Cached once so OnBlockerPressed can pass the blocker's rect without a lookup on each
            // tap.
            _blockerRt = _blocker.GetComponent<RectTransform>();
        }
    }
}
