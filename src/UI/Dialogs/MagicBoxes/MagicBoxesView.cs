/*
 * Drives a two-page dialog that lists purchasable packs, either chests or league passes, and
 * previews what one pack contains. Initialize shows the containers that match the pack filter and
 * collects the LineGroup pagers. With several packs it fills a chest grid on page one; with a
 * single pack it jumps straight to page two. Pressing a chest calls InitializePage2, which asks
 * the model for that pack by SKU, fills reward widgets taken from reusable pools, and switches
 * every pager to page two. While shown, the view follows the controller's button-state events to
 * enable the buy button, and Update pulses the bonus label.
 */
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Player;
using Kiss.Sales;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.Common;
using Kiss.UI.CoinsStore;
using Kiss.UI.Effects;
using Kiss.UI.Shop;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs.MagicBoxes
{
    public class MagicBoxesDialogView : CustomVisualizationDialogView<MagicBoxesDialog>
    {
        [Header("First Page")]
        [SerializeField]
        private Text _desciptionText;
        [SerializeField]
        private RectTransform _chestsParent;
        [SerializeField]
        private Text _footerText;
        [SerializeField]
        private float[] _cheastHeights = new float[2] {168f, 200f};

        [Header("Second Page")]
        [SerializeField]
        private ImageEx _chestIcon;
        [SerializeField]
        private Text _additionalDescription;
        [SerializeField]
        private Transform _rewardsTransform;
        [SerializeField]
        private Transform _bigRewardSlotParent;
        [SerializeField]
        private RectTransform _plusIcon;
        [SerializeField]
        private Transform _productsParent;
        [SerializeField]
        private Button _buyButton;
        [SerializeField]
        private Text _buyButtonText;
        [SerializeField]
        private LeaguePassSlot _leaguePassSlot;

        [Header("Common")]
        [SerializeField]
        private Button _backButton;
        [SerializeField]
        private Text _titleText;
        [SerializeField]
        private Transform _bonusLabelParent;
        [SerializeField]
        private Text _bonusText;
        [SerializeField]
        private Timer _timer;
        [SerializeField]
        private Transform _dialogContainer;

        /// <summary>
        /// Timing of the bonus label pulse driven by Update: grow to _growScale over _growTime,
        /// shrink back over _narrowTime, then rest for _relaxTime before repeating.
        /// </summary>
        [Space]
        [SerializeField]
        private float _growScale = 1.2f;
        [SerializeField]
        private float _growTime = 0.4f;
        [SerializeField]
        private float _narrowTime = 0.4f;
        [SerializeField]
        private float _relaxTime = 2f;

        [Header("Resources")]
        [SerializeField]
        private ProductSlotWithHint _productWidget;
        [SerializeField]
        private CollectionItemPreviewSlot _collectionWidget;
        [SerializeField]
        private MagicBoxPack _chestPrefab;

        /// <summary>
        /// Each entry pairs a container with a filter; Initialize activates a container when its
        /// filter is "all" or equals the current pack filter.
        /// </summary>
        [SerializeField]
        private List<ContainerGroupByType> _containers;

        /// <summary>
        /// Looked up by pack id for chest art and by league id for league pass art; both lookups
        /// take the first match.
        /// </summary>
        [SerializeField]
        private List<ChestSprite> _chestSprites;

        [SerializeField]
        private List<LeaguepassSprite> _leaguepassSprites;

        public Action<string, Action, Action<string>> buyPack;

        public Button buyButton { get { return _buyButton; } }

        /// <summary>
        /// Returns the icon of the first on-scene product widget whose type matches, or null if
        /// none matches; AnimatePurchasedProducts uses it as the fly-to target.
        /// </summary>
        public RemoteRawImage GetProductImageFromSceneByType(ProductType type)
        {
            foreach (var productWidget in _productsWidgetsOnScene)
            {
                if (productWidget.productType == type)
                {
                    return productWidget.icon;
                }
            }
            return null;
        }

        /// <summary>
        /// Product and collection widgets move between a "pool" list (inactive, reusable) and an
        /// "on scene" list (shown for the current pack), so page two can be rebuilt without
        /// creating new instances each time.
        /// </summary>
        private List<Kiss.UI.CoinsStore.ProductSlotWithHint> _productsWidgetsPool = new List<Kiss.UI.CoinsStore.ProductSlotWithHint>();
        private List<Kiss.UI.CoinsStore.ProductSlotWithHint> _productsWidgetsOnScene = new List<Kiss.UI.CoinsStore.ProductSlotWithHint>();

        private List<Kiss.UI.Shop.CollectionItemPreviewSlot> _collectionWidgetsPool = new List<Kiss.UI.Shop.CollectionItemPreviewSlot>();
        private List<Kiss.UI.Shop.CollectionItemPreviewSlot> _collectionWidgetsOnScene = new List<Kiss.UI.Shop.CollectionItemPreviewSlot>();

        private List<MagicBoxPack> _chests = new List<MagicBoxPack>();

        private List<MagicBoxPack> _chestsPool = new List<MagicBoxPack>();

        /// <summary>
        /// LineGroup components found among the direct children of _dialogContainer; switching all
        /// of them to page 0 or 1 is how the dialog changes pages.
        /// </summary>
        private List<LineGroup> _linePagers = new List<LineGroup>();

        public override void OnShow()
        {
            base.OnShow();

            // Starting the cycle at the end of the grow and shrink phases leaves the label at rest
            // first, so the first pulse comes after _relaxTime (2 seconds with the default
            // values).
            _time = _growTime + _narrowTime;

            // These subscriptions are paired with the removals in OnHide, so a hidden view stops
            // reacting to the controller's state changes.
            SingletonMonoBehaviour<MagicBoxesController>.instance.magicboxButtonState.onStateChanged += ChangeMagicboxButtonState;
            SingletonMonoBehaviour<MagicBoxesController>.instance.leaguepassButtonState.onStateChanged += ChangeLeaguepassButtonState;
        }

        public override void OnHide()
        {
            base.OnHide();

            // Stops any flying-rewards sequence that is still running, so its completion callback
            // does not fire after the dialog is hidden.
            CancelCoinsAnimation();

            SingletonMonoBehaviour<MagicBoxesController>.instance.magicboxButtonState.onStateChanged -= ChangeMagicboxButtonState;
            SingletonMonoBehaviour<MagicBoxesController>.instance.leaguepassButtonState.onStateChanged -= ChangeLeaguepassButtonState;
        }

        private Coroutine _coinsAnimationCoroutine;

        /// <summary>
        /// Copied from the first pack in the list; Update runs the bonus pulse only when this
        /// equals 3.
        /// </summary>
        private ulong _priceLevel;

        /// <summary>
        /// Elapsed time in the current pulse cycle; Update resets it to 0 once grow, shrink and
        /// relax time have passed.
        /// </summary>
        private float _time;

        public void Initialize(MagicBoxData boxData)
        {
            // Null or empty pack data leaves the view unchanged; every later step relies on
            // packs[0] existing.
            if (boxData == null || boxData.packs == null || boxData.packs.Count == 0)
            {
                return;
            }

            foreach (var groupByType in _containers)
            {
                groupByType.container.gameObject.SetActive(groupByType.filter == MagicBoxesController.PackFilter.all || groupByType.filter == boxData.packFilter);
            }

            // The pager list is rebuilt on each call, so pagers from an earlier Initialize are not
            // switched twice.
            _linePagers.Clear();
            foreach (Transform c in _dialogContainer)
            {
                var lg = c.GetComponent<LineGroup>();
                if (lg != null)
                {
                    _linePagers.Add(lg);
                    lg.Initialize();
                }
            }

            InitializeTitle(boxData.packFilter);

            // With a single pack there is nothing to choose from, so page two opens directly and
            // the back button stays hidden because canShowBackBtn is false.
            if (boxData.packs.Count == 1)
            {
                if (boxData.packs[0] != null && boxData.packs[0].pack != null)
                {
                    InitializePage2(boxData.packs[0].pack.sku);
                }
                canShowBackBtn = false;
                _backButton.gameObject.SetActive(canShowBackBtn);
                ShowSecondPage();
            }
            else
            {
                InitializeDescription(boxData.packFilter);

                // Sorts the caller's list in place by descending price; the Reverse that follows
                // puts it in ascending order, cheapest first. For example, prices 5, 1, 3 become
                // 5, 3, 1 and then 1, 3, 5. Because the list is changed in place, packs[0] used
                // below is the cheapest pack.
                boxData.packs.Sort((x, y) => y.storeMetadata.localizedPrice.CompareTo(x.storeMetadata.localizedPrice));

                boxData.packs.Reverse();
                canShowBackBtn = true;
                for (var i = 0; i < boxData.packs.Count; i++)
                {
                    if (boxData.packs[i] == null || boxData.packs[i].pack == null)
                    {
                        continue;
                    }

                    // The chest is created or reused first, then given its data and a press
                    // handler; GetChestObj clears the previous handler before returning it.
                    MagicBoxPack chest = GetChestObj();
                    Sprite sprite = null;
                    if (boxData.packFilter == MagicBoxesController.PackFilter.magicbox)
                    {
                        sprite = _chestSprites.Find(x => x.id == boxData.packs[i].pack.id).smallSprite.sprite;
                        chest.SetData(boxData.packs[i], sprite);
                    }
                    else if (boxData.packFilter == MagicBoxesController.PackFilter.leaguepass)
                    {
                        // League pass art is keyed by league level. The league name from config
                        // has spaces replaced by line breaks so that a two-word name takes two
                        // lines on the chest.
                        var leagueData = _leaguepassSprites.Find(x => x.leagueId == (int)boxData.packs[i].pack.leaguePass.level);
                        sprite = (Sprite)leagueData.sprite;
                        var config = SingletonMonoBehaviour<GameConfig>.instance.leaguesConfig.Find(x => x.leagueId == leagueData.leagueId);
                        chest.SetData(boxData.packs[i], sprite, leagueData.color, config != null ? config.name.Replace(" ", "\n") : string.Empty);
                    }
                    chest.onPackPressed = OnPackPressed;
                }

                // Cell height is set from the filter; the cell width set in the layout stays as it
                // is.
                var grid = _chestsParent.GetComponent<GridLayoutGroup>();
                if (boxData.packFilter == MagicBoxesController.PackFilter.magicbox)
                {
                    grid.cellSize = new Vector2(grid.cellSize.x, _cheastHeights[0]);
                }
                else if (boxData.packFilter == MagicBoxesController.PackFilter.leaguepass)
                {
                    grid.cellSize = new Vector2(grid.cellSize.x, _cheastHeights[1]);
                }
            }

            // Bonus label, timer and pulse level come from packs[0] and only for the magicbox
            // filter; for example, a discount of 30 gives the text "Bonus 30%" with the default
            // string.
            if (boxData.packs[0] != null && boxData.packs[0].pack != null && boxData.packFilter == MagicBoxesController.PackFilter.magicbox)
            {
                _priceLevel = boxData.packs[0].pack.priceLevel;
                _bonusText.text = LocalizationData.instance.GetString("bonus", "Bonus") + " " + boxData.packs[0].pack.discountPercent + "%";
                _timer.endTime = DateUtils.ConvertToDateTime(boxData.packs[0].pack.endDate);
            }

            if (boxData.packFilter == MagicBoxesController.PackFilter.magicbox)
            {
                _footerText.text = LocalizationData.instance.GetString("novice_chest_press_description", "Press on a chest, for preview content");
            }
            else if (boxData.packFilter == MagicBoxesController.PackFilter.leaguepass)
            {
                _footerText.text = LocalizationData.instance.GetString("unity_league_pass_press_info", "Press on a button for get more info");
            }
        }

        /// <summary>
        /// Rebuilds page two for the pack with the given SKU. Widgets from the previous pack go
        /// back to their pools first, then the model is asked to find the pack, and everything
        /// after reads _model.showingBoxData.
        /// </summary>
        public void InitializePage2(string sku)
        {
            RemoveRewardWidgets();

            // The model sets showingBoxData; if the SKU is not found, the check below logs an
            // error and leaves page two empty.
            _model.FindShowingBoxPackData(sku);

            if (_model.showingBoxData == null || _model.showingBoxData.pack == null)
            {
                Debug.LogError("[MagicBoxesDialogView] Can't initialize magic boxes page 2 becouse showBoxData == null");
                return;
            }

            if (_model.boxData.packFilter == MagicBoxesController.PackFilter.magicbox)
            {
                Statistic.Send(LogKeys.openedDescriptionOfMagicPack, _model.showingBoxData.pack.id.ToString());
            }

            // Only the magicbox filter replaces the title with the pack name; for league passes
            // the first-page title stays.
            if (_model.boxData.packFilter == MagicBoxesController.PackFilter.magicbox)
            {
                _titleText.text = _model.showingBoxData.pack.name;
            }

            if (_model.boxData.packFilter == MagicBoxesController.PackFilter.magicbox)
            {
                _chestIcon.sprite = _chestSprites.Find(x => x.id == _model.showingBoxData.pack.id).bigSprite.sprite;
            }
            else if (_model.boxData.packFilter == MagicBoxesController.PackFilter.leaguepass)
            {
                _chestIcon.sprite = (Sprite)_leaguepassSprites.Find(x => x.leagueId == (int)_model.showingBoxData.pack.leaguePass.level).sprite;
            }

            // Cosmetic goods are grouped into frame, hat and icon sets before their widgets are
            // created.
            var setOfGoods = GetCombinedSets();
            ShowRewardedSets(setOfGoods);

            ShowRewardedProducts();

            InitializeLeaguepassSlot();
            InitializeAdditionalDescription();

            // The large reward area and the plus icon are shown only when there is at least one
            // cosmetic set to show.
            _bigRewardSlotParent.gameObject.SetActive(setOfGoods.Count > 0);
            _plusIcon.gameObject.SetActive(setOfGoods.Count > 0);

            _buyButtonText.text = LocalizationData.instance.GetString("buy_for", "Buy for") + " " + _model.showingBoxData.storeMetadata.localizedPriceString;

            // The button starts out matching the controller's current state for this filter; later
            // changes arrive through the handlers subscribed in OnShow.
            if (_model.boxData.packFilter == MagicBoxesController.PackFilter.magicbox)
            {
                ChangeBuyButtonState(MagicBoxesController.PackFilter.magicbox, SingletonMonoBehaviour<MagicBoxesController>.instance.magicboxButtonState.isActive);
            }
            else if (_model.boxData.packFilter == MagicBoxesController.PackFilter.leaguepass)
            {
                ChangeBuyButtonState(MagicBoxesController.PackFilter.leaguepass, SingletonMonoBehaviour<MagicBoxesController>.instance.leaguepassButtonState.isActive);
            }
        }

        /// <summary>
        /// Handler given to each chest on page one: it builds page two for the pressed pack and
        /// then switches to it.
        /// </summary>
        public void OnPackPressed(string sku)
        {
            InitializePage2(sku);

            ShowSecondPage();
        }

        public void OnBuyButtonPressed()
        {
            // Uses the pack that InitializePage2 last loaded, so it depends on page two having
            // been initialized.
            _model.OnBuyButtonPressed(_model.showingBoxData.pack.sku);
        }

        public void OnBackPressed()
        {
            ShowFirstPage();
        }

        /// <summary>
        /// Queues one flying-prize animation per purchased product toward the on-scene widget of
        /// the same type, or with a null target if no such widget is shown, then starts the
        /// sequence with Flush.
        /// </summary>
        public void AnimatePurchasedProducts(List<SaleBonusProduct> products, Action OnPurchaseAnimationFinished)
        {
            foreach (var bonusProduct in products)
            {
                var targetSlot = GetProductImageFromSceneByType(bonusProduct.productId);
                SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(bonusProduct.productId, targetSlot != null ? targetSlot.rectTransform : null, bonusProduct.count);
            }
            // The coroutine is kept so CancelCoinsAnimation can stop it on hide; the completion
            // callback clears it so a finished sequence is not stopped again.
            _coinsAnimationCoroutine = SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(
                    onSequenceCompleted: () =>
                    {
                        if (OnPurchaseAnimationFinished != null)
                        {
                            OnPurchaseAnimationFinished();
                        }
                        _coinsAnimationCoroutine = null;
                    }
                );

        }

        private void Update()
        {
            // Worked cycle with the default values (grow 0.4, shrink 0.4, relax 2, peak 1.2): at
            // _time 0 the sine term gives 0 and the scale is 1; at 0.2 it gives 0.5 and the scale
            // is 1.1; at 0.4 it gives 1 and the scale is 1.2. The shrink phase runs the same curve
            // back down to 1 at 0.8, the label then rests, and _time resets at 2.8.
            if (_priceLevel == 3)
            {
                _time += Time.deltaTime;
                if (_time < _narrowTime + _growTime)
                {
                    var scale = 0f;
                    if (_time < _growTime)
                    {
                        scale = Mathf.Sin((_time / _growTime - 0.5f) * Mathf.PI) * 0.5f + 0.5f;
                    }
                    else
                    {
                        scale = Mathf.Sin(((_time - _growTime) / _narrowTime + 0.5f) * Mathf.PI) * 0.5f + 0.5f;
                    }
                    // The sine result is clamped to 0..1 before lerping, so the scale always stays
                    // between 1 and _growScale.
                    var lerp = Mathf.Lerp(1f, _growScale, Mathf.Clamp01(scale));
                    _bonusText.transform.localScale = new Vector3(lerp, lerp, lerp);
                }

                if (_time >= (_narrowTime + _growTime + _relaxTime))
                {
                    _time = 0;
                }
            }

            // The base Update still runs every frame, whatever the price level.
            base.Update();
        }

        /// <summary>
        /// Kept so ShowFirstPage can put the title back after InitializePage2 has replaced it with
        /// a pack name.
        /// </summary>
        private string _firstPageTitle = string.Empty;

        /// <summary>
        /// False only when Initialize received a single pack; ShowSecondPage uses it to decide
        /// whether the back button appears.
        /// </summary>
        private bool canShowBackBtn = true;

        private void InitializeTitle(MagicBoxesController.PackFilter packFilter)
        {
            if (packFilter == MagicBoxesController.PackFilter.magicbox)
            {
                _firstPageTitle = LocalizationData.instance.GetString("novice_box_title", "Novice chest");
            }
            else if (packFilter == MagicBoxesController.PackFilter.leaguepass)
            {
                _firstPageTitle = LocalizationData.instance.GetString("unity_league_pass_title", "League pass");
            }

            _titleText.text = _firstPageTitle;
        }

        private void InitializeDescription(MagicBoxesController.PackFilter packFilter)
        {
            if (packFilter == MagicBoxesController.PackFilter.magicbox)
            {
                _desciptionText.text = LocalizationData.instance.GetString("novice_box_description", "One of this chests can help you adapt in the game quickler!");
            }
            else if (packFilter == MagicBoxesController.PackFilter.leaguepass)
            {
                _desciptionText.text = LocalizationData.instance.GetString("unity_league_pass_description", "One of this chests can help you progress in the game quickler!");
            }
        }

        /// <summary>
        /// Creates one collection preview per set, shown on the player's own profile. The frame
        /// shown is the highest rarity among the set's frame, hat and icon.
        /// </summary>
        private void ShowRewardedSets(List<SetOfGoods> sets)
        {
            foreach (var set in sets)
            {
                var profile = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile;
                var slot = GetCollectionWidget();
                slot.gameObject.SetActive(true);
                var rarity = (uint)Mathf.Max((int)FrameRarityData.instance.GetRarityOfGood(set.frame), Mathf.Max((int)FrameRarityData.instance.GetRarityOfGood(set.hat), (int)FrameRarityData.instance.GetRarityOfGood(set.icon)));
                slot.Initialize(profile.photo, profile.gender, profile.firstName, set.frame, set.hat, set.icon, rarity);
                _collectionWidgetsOnScene.Add(slot);
            }
        }

        private void ShowRewardedProducts()
        {
            // One product widget per product in the pack, each at middle size; a widget is
            // activated before Initialize because pooled widgets are inactive.
            foreach (var reward in _model.showingBoxData.pack.products)
            {
                var slot = GetProductWidget();
                slot.gameObject.SetActive(true);
                slot.Initialize((ProductType)reward.productId, reward.count, ProductSize.middle);
                _productsWidgetsOnScene.Add(slot);
            }
        }

        /// <summary>
        /// The league pass slot is shown only when the pack includes a league pass, and hidden
        /// otherwise.
        /// </summary>
        private void InitializeLeaguepassSlot()
        {
            if (_model.showingBoxData.pack.leaguePass != null)
            {
                _leaguePassSlot.Initialze(_model.showingBoxData.pack.leaguePass.level);
                _leaguePassSlot.gameObject.SetActive(true);
            }
            else if (_leaguePassSlot != null)
            {
                _leaguePassSlot.gameObject.SetActive(false);
            }
        }

        private void InitializeAdditionalDescription()
        {
            // League pass descriptions have the placeholder "{name}" replaced with the league's
            // short name; for example, "Reach {name}" with short name "Gold" becomes "Reach Gold".
            // For other filters the text component is turned off.
            if (_model.boxData.packFilter == MagicBoxesController.PackFilter.leaguepass)
            {
                var LeagueName = SingletonMonoBehaviour<GameConfig>.instance.GetLeagueConfig(_model.showingBoxData.pack.leaguePass.level).nameShort;
                _additionalDescription.enabled = true;
                if (_model.showingBoxData.pack.leaguePass != null && _model.showingBoxData.pack.leaguePass.description != null)
                {
                    _additionalDescription.text = _model.showingBoxData.pack.leaguePass.description.Replace("{name}", LeagueName);
                }
            }
            else
            {
                _additionalDescription.enabled = false;
            }
        }

        /// <summary>
        /// Puts every pager on page 0, restores the list title and hides the back button.
        /// </summary>
        private void ShowFirstPage()
        {
            foreach (var pager in _linePagers)
            {
                pager.SetPage(0);
            }
            _titleText.text = _firstPageTitle;
            _backButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Puts every pager on page 1; the back button appears only if there are packs to go back
        /// to.
        /// </summary>
        private void ShowSecondPage()
        {
            foreach (var pager in _linePagers)
            {
                pager.SetPage(1);
            }
            _backButton.gameObject.SetActive(canShowBackBtn);
        }

        /// <summary>
        /// Takes the first pooled widget if there is one; otherwise it creates a new one under
        /// _productsParent. The local scale is reset to one after SetParent because reparenting
        /// keeps the world scale. The caller activates the widget and adds it to the on-scene list.
        /// </summary>
        private Kiss.UI.CoinsStore.ProductSlotWithHint GetProductWidget()
        {
            Kiss.UI.CoinsStore.ProductSlotWithHint slotWithHint = null;
            if (_productsWidgetsPool.Count != 0)
            {
                slotWithHint = _productsWidgetsPool[0];
                _productsWidgetsPool.RemoveAt(0);
            }
            else
            {
                slotWithHint = Instantiate(_productWidget);
                slotWithHint.transform.SetParent(_productsParent);
                slotWithHint.transform.localScale = Vector3.one;
            }
            return slotWithHint;
        }

        /// <summary>
        /// Same pooling as GetProductWidget, but new instances go under _bigRewardSlotParent.
        /// </summary>
        private CollectionItemPreviewSlot GetCollectionWidget()
        {
            CollectionItemPreviewSlot slotWithHint = null;
            if (_collectionWidgetsPool.Count != 0)
            {
                slotWithHint = _collectionWidgetsPool[0];
                _collectionWidgetsPool.RemoveAt(0);
            }
            else
            {
                slotWithHint = Instantiate(_collectionWidget);
                slotWithHint.transform.SetParent(_bigRewardSlotParent);
                slotWithHint.transform.localScale = Vector3.one;
            }
            return slotWithHint;
        }

        /// <summary>
        /// Deactivates every on-scene widget and moves it back to its pool, so the next page-two
        /// build reuses it instead of creating a new one.
        /// </summary>
        private void RemoveRewardWidgets()
        {
            int slotWithHintsCounter = 0;
            while (_productsWidgetsOnScene.Count > 0)
            {
                _productsWidgetsOnScene[0].gameObject.SetActive(false);
                _productsWidgetsPool.Add(_productsWidgetsOnScene[0]);
                _productsWidgetsOnScene.RemoveAt(0);
                slotWithHintsCounter++;
            }
            int productPreviewSlotsCounter = 0;
            while (_collectionWidgetsOnScene.Count > 0)
            {
                _collectionWidgetsOnScene[0].gameObject.SetActive(false);
                _collectionWidgetsPool.Add(_collectionWidgetsOnScene[0]);
                _collectionWidgetsOnScene.RemoveAt(0);
                productPreviewSlotsCounter++;
            }
            _plusIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// The coroutine is stopped on CoroutinesHost, and the field is cleared in every case so a
        /// later call does nothing.
        /// </summary>
        private void CancelCoinsAnimation()
        {
            if (_coinsAnimationCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_coinsAnimationCoroutine);
            }
            _coinsAnimationCoroutine = null;
        }

        private void ChangeMagicboxButtonState(bool state)
        {
            ChangeBuyButtonState(MagicBoxesController.PackFilter.magicbox, state);
        }

        private void ChangeLeaguepassButtonState(bool state)
        {
            ChangeBuyButtonState(MagicBoxesController.PackFilter.leaguepass, state);
        }

        /// <summary>
        /// Events for the other filter are ignored, so a league pass state change cannot enable the
        /// buy button in the magicbox dialog, and the reverse.
        /// </summary>
        private void ChangeBuyButtonState(MagicBoxesController.PackFilter filter, bool state)
        {
            if (filter == _model.boxData.packFilter)
            {
                _buyButton.interactable = state;
            }
        }

        /// <summary>
        /// Returns a chest that is active, parented under _chestsParent and listed in _chests,
        /// taking it from the pool when possible. Its press handler is cleared so a handler from an
        /// earlier use does not carry over.
        /// </summary>
        private MagicBoxPack GetChestObj()
        {
            MagicBoxPack chest = null;
            if (_chestsPool.Count == 0)
            {
                chest = Instantiate(_chestPrefab, _chestsParent);
                _chests.Add(chest);
            }
            else
            {
                chest = _chestsPool[0];
                _chestsPool.Remove(chest);
                _chests.Add(chest);
                chest.gameObject.SetActive(true);
            }
            chest.onPackPressed = null;
            return chest;
        }

        /// <summary>
        /// Fills sets slot by slot: each frame, hat or icon goes into the first set whose slot of
        /// that kind is empty, and a new set starts when none is empty. For example, Frame A, Frame
        /// B, Hat C gives set 1 = {A, C} and set 2 = {B}.
        /// </summary>
        private List<SetOfGoods> GetCombinedSets()
        {
            var sets = new List<SetOfGoods>();
            foreach (var good in _model.showingBoxData.pack.set)
            {
                if (good.type == Artifact.Type.Frames)
                {
                    var set = sets.Find(x => x.frame == null);
                    if (set != null)
                    {
                        set.frame = good;
                    }
                    else
                    {
                        sets.Add(new SetOfGoods());
                        sets.Last().frame = good;
                    }
                }
                else if (good.type == Artifact.Type.Hats)
                {
                    var set = sets.Find(x => x.hat == null);
                    if (set != null)
                    {
                        set.hat = good;
                    }
                    else
                    {
                        sets.Add(new SetOfGoods());
                        sets.Last().hat = good;
                    }
                }
                else if (good.type == Artifact.Type.Icons)
                {
                    var set = sets.Find(x => x.icon == null);
                    if (set != null)
                    {
                        set.icon = good;
                    }
                    else
                    {
                        sets.Add(new SetOfGoods());
                        sets.Last().icon = good;
                    }
                }
            }
            return sets;
        }
    }

    /// <summary>
    /// Chest art for one pack id: the small sprite is used in the page-one grid and the big sprite
    /// on page two.
    /// </summary>
    [Serializable]
    public class ChestSprite
    {
        public int id;

        public SpriteRef smallSprite;

        public SpriteRef bigSprite;
    }

    /// <summary>
    /// League pass art and tint for one league id, used both for the grid chest and for the
    /// page-two icon.
    /// </summary>
    [Serializable]
    public class LeaguepassSprite
    {
        public int leagueId;

        public SpriteRef sprite;

        public Color color;
    }

    [Serializable]
    public class ContainerGroupByType
    {
        public Transform container;
        public MagicBoxesController.PackFilter filter;
    }
}
