/*
 * Shows the list of free gifts and makes each one a one-time choice. Initialize reuses the gift
 * views already under the placeholder, creates new ones from the prefab when they run out, and
 * sets each up at zero cost. A tap on any gift disables the long-tap buttons of every gift set up
 * by that call.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Mellemex.Utils;
using UnityEngine;
using GameConfigExt = Mellemex.Utils.SingletonMonoBehaviour<Kiss.Config.GameConfig>;

namespace Kiss.UI.Shop
{
    public class FreeGiftPanel : MonoBehaviour
    {
        [SerializeField] RectTransform _freeGiftPlaceholder;
        [SerializeField] private GameObject _giftPrefab;
        private List<ButtonWithLongTap> _buttonsList;
        private GiftItemView _currentGift;
        private const uint _freeCost = 0u;
        /// <summary>
        /// Gift views that can be reused, filled at the start of each Initialize.
        /// </summary>
        private readonly Stack<GiftItemView> _giftsPool = new Stack<GiftItemView>();

        public void Initialize(List<uint> freeGifts, float pointsMultiplier, Action<GiftItemView> onIconPressed)
        {
            // The argument true includes inactive children, so views hidden earlier go back into
            // the pool. All of them are hidden, and views beyond the number of free gifts stay
            // hidden.
            var giftViews = _freeGiftPlaceholder.GetComponentsInChildren<GiftItemView>(true);
            foreach (var giftView in giftViews)
            {
                _giftsPool.Push(giftView);
                giftView.gameObject.SetActive(false);
            }

            // A new list on each call, so DisableButtons affects only the buttons of the latest
            // setup.
            _buttonsList = new List<ButtonWithLongTap>();

            foreach (uint item in freeGifts)
            {
                if (_giftsPool.Count > 0)
                {
                    _currentGift = _giftsPool.Pop();
                    _currentGift.gameObject.SetActive(true);
                }
                else
                {
                    _currentGift =
                        Instantiate(_giftPrefab, _freeGiftPlaceholder)
                            .GetComponent<GiftItemView>();
                }

                ButtonWithLongTap button = _currentGift.GetComponent<ButtonWithLongTap>();
                _buttonsList.Add(button);
                // Buttons are enabled again here, because a tap in an earlier setup may have
                // disabled them.
                button.enabled = true;
                _currentGift.Initialize(GameConfigExt.instance.gifts.Find(item), _freeCost, pointsMultiplier, false);
                _currentGift.onPressed = onIconPressed;
                // Old tap listeners are removed first, so a reused view ends up with exactly one
                // DisableButtons listener.
                button.onTap.RemoveAllListeners();
                button.onTap.AddListener(DisableButtons);
            }
        }

        private void DisableButtons()
        {
            foreach (ButtonWithLongTap buttonWithLongTap in _buttonsList)
            {
                buttonWithLongTap.enabled = false;
            }
        }
    }
}
