/*
 * Shows a popup of the loot prizes for a league place, anchored to the button that opened it. The
 * dialog passes LootDataForPopup to the view. The view hooks the button, fills three containers
 * with slots for goods, products and gifts, and turns on separators between non-empty neighbours.
 * When shown, it waits briefly, lines an arrow up with the button, moves the popup body to fit the
 * arrow, and then runs the base appear. Hiding undoes the button hook.
 */
using System;
using System.Collections;
using Kiss.Artifacts;
using Kiss.Leagues.Lootbox;
using Kiss.UI.Leagues;
using Kiss.UI.Shop;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using Kiss.Config;
using UnityEngine.UI;
using Kiss.UI.CoinsStore;
using Kiss.Player;

namespace Kiss.UI.Dialogs
{
    [DialogResource("LootPrizesDlg", typeof(LootPrizesDialogView))]
    public class LootPrizesDialog : ADialogWithStatistics<LootPrizesDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // Waits one frame end before filling the view. Any other parameter type leaves the
            // view unfilled and the reference button unset.
            yield return new WaitForEndOfFrame();

            if (parameter is LootDataForPopup)
                _view.Initialize(parameter as LootDataForPopup);

            yield return state.SafeContinue(base.OnShow(state, parameter));

            // The state completes only after the base show coroutine has finished.
            state.Complete();
        }
    }

    public class LootPrizesDialogView : AnimatedAppearDialogView<LootPrizesDialog>
    {
        [Header("Components")]
        [SerializeField]
        RectTransform _popupBody;
        [SerializeField]
        GameObject _placeIcon;
        [SerializeField]
        Text _placeText;
        [SerializeField]
        Text _placeHeaderText;
        [SerializeField]
        Text _overalRewardValueText;
        [SerializeField]
        RectTransform _rareRewardsContainer;
        [SerializeField]
        RectTransform[] _guaranteedRewardsContainer;
        [SerializeField]
        GameObject[] _lootSeparators;
        [SerializeField]
        RectTransform _arrow;

        [Header("Prefabs")]
        [SerializeField]
        CollectionItemPreviewSlot _frameSlotPrefab;
        [SerializeField]
        PrizeIcon _goodsSlotPrefab;
        [SerializeField]
        ProductSlotWithHint _productSlotPrefab;
        [SerializeField]
        PrizeIcon _giftSlotPrefab;

        /// <summary>
        /// Set by SetupReferenceButton. It stays null if Initialize never ran, which OnHide checks
        /// for.
        /// </summary>
        Button _referenceButton;
        float _relativeRectMidY;

        [Header("Setup")]
        [SerializeField]
        Color _firstPlaceColor = Color.white;
        [SerializeField]
        Color _notFirstPlaceColor = Color.black;

        /// <summary>
        /// Rich text label formats. For example, "Hat &lt;b&gt;x1&lt;/b&gt;" for a unique item, or
        /// a product with min 2 and max 5 giving "Name &lt;b&gt;x2-5&lt;/b&gt;".
        /// </summary>
        const string _uniqueFormat = "{0} <b>x1</b>";
        const string _rangedFormat = "{0} <b>x{1}-{2}</b>";
        /// <summary>
        /// The container array must hold at least three entries, in the order goods, products,
        /// gifts.
        /// </summary>
        RectTransform GoodsContainer { get { return _guaranteedRewardsContainer[0]; } }
        RectTransform ProductsContainer { get { return _guaranteedRewardsContainer[1]; } }
        RectTransform GiftsContainer { get { return _guaranteedRewardsContainer[2]; } }

        /// <summary>
        /// The separator array must hold at least two entries: the goods/products separator, then
        /// the products/gifts separator.
        /// </summary>
        GameObject GoodsProductsSeparator { get { return _lootSeparators[0]; } }
        GameObject ProductsGiftsSeparator { get { return _lootSeparators[1]; } }

        public void Initialize(LootDataForPopup lootData)
        {
            SetupReferenceButton(lootData.Button);
            Setup(lootData.LevelPlaceId, lootData.LootPrizes, lootData.Profile);
        }

        /// <summary>
        /// Clicking the reference button hides the popup. The button is raised to the top of the UI
        /// until OnHide pulls it back and removes the listener.
        /// </summary>
        void SetupReferenceButton(Button button)
        {
            _referenceButton = button;
            _referenceButton.onClick.AddListener(OnLootButtonClicked);
            SingletonMonoBehaviour<UIManager>.instance.BringUIToTop(_referenceButton.gameObject, true, true);        
        }

        void UpdateArrowPositionBasedOnButton()
        {
            RectTransform rectBelow = _referenceButton.transform as RectTransform;

            // Takes the arrow's rect relative to the button and sets its y position to 0, keeping
            // x, so the arrow sits at the button's vertical origin.
            var r = new Rect(_arrow.GetRelativeRect(rectBelow));
            r.position = new Vector2(r.position.x, 0);

            _arrow.SetRelativeRect(rectBelow, r);
        }

        /// <summary>
        /// Moves the popup body, relative to this dialog's transform, so its vertical extent is
        /// compared against the arrow's using absolute y values.
        /// </summary>
        void UpdateDialogPositionBasedOnArrow()
        {
            RectTransform rectBelow = transform as RectTransform;

            var rArrowRegardingRectBelow = _arrow.GetRelativeRect(rectBelow);
            var rPopupBodyRegardingRectBelow = new Rect(_popupBody.GetRelativeRect(rectBelow));

            var popupBodyBottomBorder = Mathf.Abs(rPopupBodyRegardingRectBelow.yMin);
            var arrowBottomBorder = Mathf.Abs(rArrowRegardingRectBelow.yMin);

            var popupBodyTopBorder = Mathf.Abs(rPopupBodyRegardingRectBelow.yMax);
            var arrowTopBorder = Mathf.Abs(rArrowRegardingRectBelow.yMax);

            // For example, with the body's absolute bottom at 120 and the arrow's at 100, the
            // body's y drops by 20. The top check runs only when the bottom check did not apply,
            // and it raises y by the gap.
            if ( popupBodyBottomBorder > arrowBottomBorder)            
                    rPopupBodyRegardingRectBelow.y -= popupBodyBottomBorder - arrowBottomBorder; 
                
            else if (popupBodyTopBorder < arrowTopBorder)
                rPopupBodyRegardingRectBelow.y = rPopupBodyRegardingRectBelow.position.y + arrowTopBorder - popupBodyTopBorder;           
                
            _popupBody.SetRelativeRect(rectBelow, rPopupBodyRegardingRectBelow);
        }

        /// <summary>
        /// Fills the place header, total value and reward slots. All separators are hidden first,
        /// so only those the final child counts justify are turned back on.
        /// </summary>
        void Setup(int levelPlaceId, RangePrizes lootPrizes, ShortProfile profile)
        {
            // Below xhdpi, every slot label leaves out the item name and keeps just the count
            // markup, such as " <b>x1</b>".
            var isLessThenXhdpi = Utils.Resolution.IsLessThenXhdpi();

            foreach (var s in _lootSeparators)
                s.SetActive(false);

            _placeText.text = levelPlaceId.ToString();

            // Places 0, 1 and 2 get the place icon, the first place colour and the plain total
            // value header. Place 3 and above get the "up to" header without the icon.
            if (levelPlaceId < 3)
            {
                _placeHeaderText.text = LocalizationData.instance.GetString("total_value_award", "The total value of the award");
                _placeIcon.SetActive(true);
                _placeText.color = _firstPlaceColor;
            }
            else
            {
                _placeHeaderText.text = LocalizationData.instance.GetString("total_value_award_upto", "The total value of the award ut to");
                _placeIcon.SetActive(false);
                _placeText.color = _notFirstPlaceColor;
            }

            _overalRewardValueText.text = lootPrizes.rewardTotalCoins.ToString();

            CollectionItemPreviewSlot frameSlot = null;

            // Each good is treated as level 1. A frame good is shown on a preview slot with the
            // player's photo, gender and active hat. Other goods get an icon slot whose image URL
            // depends on the inventory group their type matches, and the URL stays empty if none
            // matches.
            if (lootPrizes.defaultGroup.goods != null)
            {
                foreach (var good in lootPrizes.defaultGroup.goods)
                {
                    var goodExp = new ExpiredGood { id = good.id, type = good.type, level = 1 };
                    // Only the frame branch uses itemType, where it is the good itself.
                    var itemType = goodExp.type == Artifact.Type.Frames ? goodExp : profile.GetActiveFrame();

                    var goodName = string.Empty;

                    if ( goodExp.type == Artifact.Type.Frames)
                        goodName = LocalizationData.instance.GetString("frame", "Frame");

                    else if (goodExp.type == Artifact.Type.Hats)
                        goodName = LocalizationData.instance.GetString("hat", "Hat");

                    else
                        goodName = LocalizationData.instance.GetString("icon", "Icon");

                    if (goodExp.type == Artifact.Type.Frames)
                    {
                        frameSlot = Instantiate(_frameSlotPrefab, GoodsContainer);
                        frameSlot.Initialize(profile.photo, profile.gender, string.Format(_uniqueFormat, isLessThenXhdpi ? string.Empty : goodName), itemType, profile.GetActiveHat());
                    }
                    else
                    {
                        var url = string.Empty;

                        if (goodExp.type == GameConfig.instance.inventory.iconsGroup.type)
                            url = GameConfig.instance.inventory.GetIconUrl(goodExp.id, IconSize.Large);
                        else if (goodExp.type == GameConfig.instance.inventory.hatsGroup.type)
                            url = GameConfig.instance.inventory.GetHatStaticUrl(goodExp.id, profile.gender);
                        else if (goodExp.type == GameConfig.instance.inventory.framesGroup.type)
                            url = GameConfig.instance.inventory.GetFrameStaticUrl(goodExp.id, profile.gender);

                        var slot = Instantiate(_goodsSlotPrefab, GoodsContainer);
                        slot.Initialize(string.Format(_uniqueFormat, isLessThenXhdpi ? string.Empty : goodName), url);
                    }
                }
            }

            // A frame slot is moved to the front of the goods container so it comes before the
            // other goods. Only the last frame created is moved.
            if (frameSlot != null)
                frameSlot.transform.SetAsFirstSibling();

            if (lootPrizes.defaultGroup.products != null)
            {
                foreach (var product in lootPrizes.defaultGroup.products)
                {
                    // Music products get no slot.
                    if (product.type == ProductType.Music)
                        continue;

                    var slot = Instantiate(_productSlotPrefab, ProductsContainer);
                    // The slot starts with a count of 0, and its count text is then replaced by
                    // the ranged label.
                    slot.Initialize(product.type, 0, ProductSize.middle);
                    slot.ChangeCountText((string.Format(_rangedFormat, isLessThenXhdpi ? string.Empty : GameConfig.instance.GetProductName(product.type), product.min, product.max)));
                }
            }

            if (lootPrizes.defaultGroup.freeGifts != null)
            {
                foreach (var freeGift in lootPrizes.defaultGroup.freeGifts)
                {
                    var slot = Instantiate(_giftSlotPrefab, GiftsContainer);
                    // The gift image URL comes from replacing "{giftId}" in the config template
                    // with the gift's id. Free gifts show a min-max range, while unique gifts show
                    // x1.
                    slot.Initialize(string.Format(_rangedFormat, isLessThenXhdpi ? string.Empty : LocalizationData.instance.GetString("gifts", "Gifts"), freeGift.min, freeGift.max), GameConfig.instance.giftUrlTemplate.Replace("{giftId}", freeGift.id.ToString()));
                }
            }

            if (lootPrizes.defaultGroup.uniqueGifts != null)
            {
                foreach (var uniqueGift in lootPrizes.defaultGroup.uniqueGifts)
                {
                    var slot = Instantiate(_giftSlotPrefab, GiftsContainer);
                    slot.Initialize(string.Format(_uniqueFormat, isLessThenXhdpi ? string.Empty : LocalizationData.instance.GetString("unique_gifts", "Unique gifts")), GameConfig.instance.giftUrlTemplate.Replace("{giftId}", uniqueGift.id.ToString()));
                }
            }

            // A separator appears only when the containers on both sides of it have slots. Goods
            // and gifts with no products show neither separator.
            if (GoodsContainer.childCount > 0 && ProductsContainer.childCount > 0)
                GoodsProductsSeparator.SetActive(true);

            if (ProductsContainer.childCount > 0 && GiftsContainer.childCount > 0)
                ProductsGiftsSeparator.SetActive(true);

        }

        public void OnHelpPressed()
        {
        }

        void OnLootButtonClicked()
        {
            Hide();
        }

        /// <summary>
        /// The base appear is deferred to DelayedOnShow, so the arrow and body positions are set
        /// before the popup appears.
        /// </summary>
        public override void OnShow() {
            CoroutinesHost.StartCoroutine(DelayedOnShow());
        }

        /// <summary>
        /// The null check covers a popup that was never initialized with loot data. In that case
        /// there is no button to pull back or unhook.
        /// </summary>
        public override void OnHide()
        {
            base.OnHide();

            if (_referenceButton != null)
            {
                SingletonMonoBehaviour<UIManager>.instance.PullUIBack(_referenceButton.gameObject);
                _referenceButton.onClick.RemoveListener(OnLootButtonClicked);
            }
        }

        IEnumerator DelayedOnShow()
        {
            // Waits 0.15 seconds, then positions the arrow before the body, because the body's
            // placement reads the arrow's rect.
            yield return new WaitForSeconds(0.15f);
            UpdateArrowPositionBasedOnButton();
            UpdateDialogPositionBasedOnArrow();
            base.OnShow();
        }

    }
}
