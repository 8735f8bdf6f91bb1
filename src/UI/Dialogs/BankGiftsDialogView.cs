/*
 * Presents a bonus-pack reward: a localized line with the coin amount and a grid of gift icons.
 * The visible height grows with the number of rows up to a cap, and beyond that scrolling is
 * turned on. The first button press adds the gifts through the model and flies every icon with its
 * count. The dialog hides one second after the animation ends, and hiding early stops the
 * animation.
 */
using System.Collections.Generic;
using UnityEngine;
using Kiss.Config;
using Kiss.UI.Leagues;
using Kiss.UI.Effects;
using System;
using Kiss.Statistics;
using UnityEngine.UI;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    public class BankGiftsDialogView : AnimatedAppearDialogView<BankGiftsDialog>
    { 
        [SerializeField]
        private int maxHeightOfContentViewport = 480;

        [Space(10)]
        [SerializeField]
        PrizeIcon _prizePrefab;
        [SerializeField]
        TextWithImages _description;
        [Header("Scroller")]
        [SerializeField]
        ScrollRect _scrollRect;
        [SerializeField]
        RectTransform _visibleRect;
        [SerializeField]
        GridLayoutGroup _contentGrid;

        [SerializeField]
        Button _okButton;
        List<PrizeIcon> _prizeIcons;
        /// <summary>
        /// Kept in step with _prizeIcons by index, so each flying icon gets its own count.
        /// </summary>
        List<int> _prizeCounts;
        Coroutine _prizesAnimationCoroutine;
        bool _rewardsGot;
        
        public void Initialize(Network.Events.PackBonusRewards reward)
        {
            // Uses the given English text when the key has no localization; {amount} becomes the
            // coin total.
            _description.textWithImages = Kiss.Utils.LocalizationData.instance.GetString("getted_collection_gifts", "You got gifts :coins: {amount}").Replace("{amount}", reward.coins.ToString());

            _prizeIcons = new List<PrizeIcon>();
            _prizeCounts = new List<int>();
            foreach (var item in reward.gifts)
            {
                var prize = Instantiate(_prizePrefab.gameObject, _contentGrid.transform);
                var prizeIcon = prize.GetComponent<PrizeIcon>();
                prizeIcon.Initialize(item.count.ToString(), SingletonMonoBehaviour<GameConfig>.instance.gifts.GetGiftImageUrl(item.giftId.ToString()), string.Empty, string.Empty, string.Empty, 0);
                _prizeIcons.Add(prizeIcon);
                _prizeCounts.Add((int)item.count);
            }
            
            float cellSize = _contentGrid.cellSize.y;
            float spacing = _contentGrid.spacing.y;
            // constraintCount is used as the number of icons per row; because it is a float, the
            // division below is not truncated.
            float rowCount = _contentGrid.constraintCount;
            int rows = Mathf.CeilToInt(reward.gifts.Count / rowCount);
            // Example: 7 gifts at 3 per row give ceil(2.33) = 3 rows. With cell height 150 and
            // spacing 10, that is 3*150 + 2*10 = 470, under the 480 cap, so the viewport becomes
            // 470 tall and scrolling is off. With 10 gifts, 4 rows make 620, so the viewport is
            // held at 480 and scrolling is on.
            float contentHeight = (rows * cellSize) + ((rows - 1) * spacing);
            if (contentHeight > maxHeightOfContentViewport)
            {
                _visibleRect.sizeDelta = new Vector2(_visibleRect.sizeDelta.x, maxHeightOfContentViewport);
                _scrollRect.enabled = true;
            }
            else
            {
                _visibleRect.sizeDelta = new Vector2(_visibleRect.sizeDelta.x, contentHeight);
                _scrollRect.enabled = false;
            }
            
            // A new reward starts uncollected.
            _rewardsGot = false;
        }

        public void OnGetRewardPressed()
        {
            // Gifts are added only once; any press after that only closes the dialog.
            if (_rewardsGot)
            {
                Hide();
                return;
            }

            // Disabled at once; OnShow turns it back on.
            _okButton.interactable = false;
            _model.AddGiftsToPlayerProfileFromBonusPack();
            
            var i = 0;
            foreach (var item in _prizeIcons)
            {
                SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(item.image.url, "all", item.image.rectTransform, _prizeCounts[i]);
                i++;
            }

            // Flush plays the queued animations and calls OnPrizesAnimationCompleted when they
            // end. The returned coroutine is kept so that OnHide can stop it.
            _prizesAnimationCoroutine = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(OnPrizesAnimationCompleted);
            _rewardsGot = true;
        }

        public override void OnHide()
        {
            if (_prizesAnimationCoroutine != null)
            {
                // It is stopped through CoroutinesHost, because the base's StopAllCoroutines only
                // reaches coroutines started on this view.
                Mellemex.Utils.CoroutinesHost.StopCoroutine(_prizesAnimationCoroutine);
                _prizesAnimationCoroutine = null;
            }
            base.OnHide();
        }

        public override void OnShow()
        {
            _okButton.interactable = true;
            base.OnShow();
        }

        void OnPrizesAnimationCompleted()
        {
            Mellemex.Utils.CoroutinesHost.DelayedInvoke(1f, Hide);
            // Cleared so that a later OnHide does not try to stop a coroutine that has already
            // finished.
            _prizesAnimationCoroutine = null;
        }
    }
}
