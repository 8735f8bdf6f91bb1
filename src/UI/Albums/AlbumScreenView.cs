/*
 * Renders the album screen: a header, one sticker line per configured collection, one counter per
 * configured action, an x2 sticker sale badge and an optional bank offer pack. Initialize builds
 * all of it from GameConfig and PlayerStats, or goes back if there is no album config.
 * UpdateStickers redraws only the lines and the pack. Line and counter callbacks open anchored
 * popups and send statistics with 1-based row and column numbers, while exchange and purchase
 * presses go to the view model. Update drives an auto-scroll to the bottom, which the creation of
 * new lines can trigger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Albums;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.IAP;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.CoinsStore;
using Kiss.UI.Common;
using Kiss.UI.Dialogs;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.EventLog.Utils;
using Collection = Kiss.Albums.Collection;

namespace Kiss.UI.Albums
{
    [RequireComponent(typeof (Animator))]
    public class AlbumScreenView : SpinnerLoadingScreen<AlbumScreen>
    {
        [SerializeField] private RemoteRawImage _albumIcon;
        [SerializeField] private Text _albumcaption;
        [SerializeField] private Text _albumDescription;
        [SerializeField] private List<AlbumStickersLine> _lines;
        [SerializeField] private List<AlbumColumnCounter> _counters;
        [SerializeField] private AlbumPrizePreviewPopup _prizePreviewPopup;
        [SerializeField] private PopupWithArrow _exchangeInfoPopup;
        [SerializeField] private AlbumStickerPreviewPopup _stickerPopup;
        [SerializeField] private PopupWithArrow _rulesInfoPopup;
        [SerializeField] private AlbumActionInfoPopup _actionInfoPopup;
        [SerializeField] private ScrollRect _scrollRect;
        /// <summary>
        /// Lerp rate per second for the auto-scroll; larger values reach the bottom faster.
        /// </summary>
        [SerializeField] private float _scrollDownCoef;
        /// <summary>
        /// How many times line creation may schedule the auto-scroll, counted across sessions in
        /// PlayerPrefs.
        /// </summary>
        [SerializeField] private int _scrollDownHelpRepeats;
        [SerializeField] private AlbumBankPack _bankPack;
        [SerializeField] private LoadingSpinner _spinner;
        [SerializeField] private GameObject _linePrefab;
        [SerializeField] private Transform _linePlaceholder;
        [SerializeField] private SaleStickerAlbumStickers _x2Sticker;

        /// <summary>
        /// Set one second after a new line is created; Update keeps scrolling while it is true.
        /// </summary>
        private bool _scrollDown;
        /// <summary>
        /// Sticker ids marked as new; the view model sets them before Initialize, and they are
        /// passed to every line.
        /// </summary>
        private List<int> _newStickers; 

        public void Initialize()
        {
            if (GameConfig.instance.albums != null)
            {
                InitializeHead();
                InitializeStickersLines();
                InitializeCounters();
                UpdatePack();
                if (GameConfig.instance.sales.stickers != null)
                {
                    // The sale badge gets the sale's finish time and multiplier. With no sticker
                    // sale configured, it is hidden.
                    _x2Sticker.Setup(GameConfig.instance.sales.stickers.finishTime, GameConfig.instance.sales.stickers.coefficient);
                }
                else
                {
                    _x2Sticker.isVisible = false;
                }
            }
            else
            {
                // Without album config nothing is drawn, and the screen navigates back.
                Debug.LogException(
                    new Exception("Can't initalize albums screen view, becouse GameConfig.instance.albums == null"));
                _viewModel.Back();
            }
        }

        public void UpdateStickers()
        {
            InitializeStickersLines();
            UpdatePack();
        }

        public void OnBackButtonPressed()
        {
            _viewModel.Back();
        }

        public void OnHelpPressed()
        {
            _rulesInfoPopup.Show(_albumDescription.rectTransform.GetRelativeRect(ScreenRect.instance.rectTransform));
            Statistic.Send(LogKeys.albumsScreenHelpPressed);
        }

        public void UpdatePack()
        {
            // The pack loads asynchronously behind the spinner. When BankDialog cannot be shown,
            // the pack widget is hidden instead.
            if (BankDialog.CanShow())
            {
                _spinner.ShowImmediate(new FunctionalTask(LoadPack));
            }
            else
            {
                _bankPack.gameObject.SetActive(false);
            }
        }

        public void SetNewStickers(List<int> newStickers)
        {
            _newStickers = newStickers;
        }

        private void InitializeHead()
        {
            if (GameConfig.instance.albums != null)
            {
                _albumIcon.Load(GameConfig.instance.albums.GetAlbumIconURL());
                _albumcaption.text = GameConfig.instance.albums.albumName;
            }
        }

        private void InitializeStickersLines()
        {
            var idx = 0;
            if (GameConfig.instance.albums == null ||
                GameConfig.instance.albums.collections == null ||
                GameConfig.instance.albums.collections.Count == 0)
            {
                Debug.LogException(
                    new Exception("Can't InitializeStickersLines, becouse GameConfig.instance.albums.collections in null or empty"));
                return;
            }
            // Lines are matched to collections by position: existing lines are reused and more are
            // instantiated as needed. For example, four collections and two lines reuse two lines
            // and create two.
            foreach (var collection in GameConfig.instance.albums.collections)
            {
                if (_lines.Count == idx)
                {
                    _lines.Add(Instantiate(_linePrefab, _linePlaceholder).GetComponent<AlbumStickersLine>());
                    // Each newly created line uses one auto-scroll showing while the count is
                    // under _scrollDownHelpRepeats, so creating two lines in one call uses two
                    // repeats.
                    var scrolledDownTimes = PlayerPrefs.GetInt(PlayerPrefsKeys.albumsScrolledDownTimes);
                    if (scrolledDownTimes < _scrollDownHelpRepeats)
                    {
                        CoroutinesHost.DelayedInvoke(1.0f, () => _scrollDown = true);
                        PlayerPrefs.SetInt(PlayerPrefsKeys.albumsScrolledDownTimes, scrolledDownTimes + 1);
                    }
                }
                CollectionStickerCollectedReadOnly stickersCollection = null;
                if (PlayerStats.readOnly.albums != null &&
                    PlayerStats.readOnly.albums.collections != null &&
                    collection != null)
                {
                    // A collection the player has no progress for gets null, and the line receives
                    // it as null.
                    stickersCollection = PlayerStats.readOnly.albums.collections.FirstOrDefault(x => x.collectionId == collection.collectionId);
                }
                _lines[idx].Initialize(collection, stickersCollection,
                    OnAdditionalInfoPressed, OnExchangeInfoPressed,
                    OnExchangePressed, OnStickerPressed, _newStickers);

                ++idx;
            }
            // Lines beyond the collection count are destroyed. i is not incremented because
            // RemoveAt shifts the next line into slot i.
            for (int i = idx; i < _lines.Count;)
            {
                Destroy(_lines[i].gameObject);
                _lines.RemoveAt(i);
            }
        }

        /// <summary>
        /// Counters are filled in config action order, one per action by index, and an action the
        /// player has no entry for shows 0. If the config or player action data is missing, the
        /// counters keep their previous state.
        /// </summary>
        protected void InitializeCounters()
        {
            
            var idx = 0;
            if (GameConfig.instance.albums == null ||
                GameConfig.instance.albums.actions == null ||
                PlayerStats.readOnly.albums == null ||
                PlayerStats.readOnly.albums.actions == null)
            {
                return;
            }
            foreach (var action in GameConfig.instance.albums.actions)
            {
                var actionCounter = PlayerStats.readOnly.albums.actions.FirstOrDefault(x => x.actionId == action.actionId);
                _counters[idx].Initialize(action, actionCounter == null ? 0 : actionCounter.count, OnActionCounterPressed);
                ++idx;
            }
        }

        /// <summary>
        /// Each additional prize good is converted into an ExpiredGood with its rarity looked up,
        /// so the preview can dress the player's icon with it.
        /// </summary>
        private void OnAdditionalInfoPressed(AlbumStickersLine line)
        {
            var goods = new List<ExpiredGood>();
            foreach (Good good in line.additionalGoods)
            {
                var rarity = FrameRarityData.instance.GetRarityOfGood(good);
                goods.Add(new ExpiredGood { 
                    id = good.itemId,type = good.artifactType, level = (uint)good.level, rarity = rarity
                });
            }
            _prizePreviewPopup.Show(line.additionalPrizesButtonRect.GetRelativeRect(ScreenRect.instance.rectTransform), goods);
            if (GameConfig.instance.albums != null && GameConfig.instance.albums.collections != null)
            {
                // row is the collection's 1-based position. A collection not found in config makes
                // FindIndex return -1, which gives row 0.
                var row = GameConfig.instance.albums.collections.FindIndex(x => x == line.collection) + 1;
                Statistic.Send(LogKeys.albumsCollectionPrizePressed, 1, String.Empty, String.Empty, String.Empty,
                    new Dictionary<string, IntOrString>
                    {
                        {"row", row}
                    });
            }
        }

        private void OnExchangeInfoPressed(AlbumStickersLine line)
        {
            _exchangeInfoPopup.Show(line.exchangeButtonRect.GetRelativeRect(ScreenRect.instance.rectTransform));
            if (GameConfig.instance.albums != null && GameConfig.instance.albums.collections != null)
            {
                var row = GameConfig.instance.albums.collections.FindIndex(x => x == line.collection) + 1;
                Statistic.Send(LogKeys.albumsExchangeClicked, 1, "disabled", String.Empty, String.Empty,
                    new Dictionary<string, IntOrString> {{"row", row}});
            }
        }

        private void OnStickerPressed(AlbumStickersLine line, AlbumSticker widget,
            Collection collection, int stickerIdx)
        {
            // The sticker index is also the action column index, so the popup shows the action and
            // counter marker of the same column. An index past the action list opens nothing and
            // sends nothing.
            if (GameConfig.instance.albums != null &&
                GameConfig.instance.albums.actions != null &&
                stickerIdx < GameConfig.instance.albums.actions.Count)
            {
                var itemData = GameConfig.instance.albums.actions[stickerIdx];
                var counter = _counters[stickerIdx];
                _stickerPopup.Show(widget.imageRectTransform.GetRelativeRect(ScreenRect.instance.rectTransform),
                    counter.columnMarker, collection, widget.sticker, itemData);
                var row = GameConfig.instance.albums.collections.FindIndex(x => x == collection) + 1;
                Statistic.Send(LogKeys.albumsStickerClicked, 1, widget.sticker.id.ToString(), string.Empty, string.Empty,
                    new Dictionary<string, IntOrString>
                    {
                        {"row", row},
                        {"column", stickerIdx + 1}
                    });
            }
        }

        private void OnExchangePressed(AlbumStickersLine line, Action onCompleted, Action<string> onFailed)
        {
            // The exchange starts before the statistic is sent, and its callbacks reach the line
            // through the view model's task.
            _viewModel.ExchangeStickers(line.collection.collectionId, onCompleted, onFailed);
            if (GameConfig.instance.albums != null && GameConfig.instance.albums.collections != null)
            {
                var row = GameConfig.instance.albums.collections.FindIndex(x => x == line.collection) + 1;
                Statistic.Send(LogKeys.albumsExchangeClicked, 1, "enabled", String.Empty, String.Empty,
                    new Dictionary<string, IntOrString> { { "row", row } });
            }
        }

        private void OnActionCounterPressed(AlbumColumnCounter counter)
        {
            // The popup anchors to the counter's own rect, converted into screen-rect space.
            _actionInfoPopup.Show((counter.transform as RectTransform).GetRelativeRect(ScreenRect.instance.rectTransform),
                counter.action);
            Statistic.Send(LogKeys.albumsActionHelpPressed, counter.action.actionId.ToString(), string.Empty);
        }

        private void Update()
        {
            UpdateScrollDown();
        }

        /// <summary>
        /// Each frame moves the content by Time.deltaTime * _scrollDownCoef of the remaining
        /// distance toward the bottom, where anchored y equals content height minus viewport
        /// height. Example: content 1500 and viewport 600 give a target of 900; with coef 5 and
        /// 0.02 s frames, each step covers 10% of the gap.
        /// </summary>
        private void UpdateScrollDown()
        {
            if (!_scrollDown)
            {
                return;
            }
            var content = _scrollRect.content;
            var scrollHeight = content.rect.height -
                               (_scrollRect.transform as RectTransform).rect.height;
            content.anchoredPosition = Vector2.Lerp(content.anchoredPosition, Vector2.up * scrollHeight,
                Time.deltaTime * _scrollDownCoef);
            // Scrolling stops once the content is within one unit of the target, since Lerp only
            // approaches it.
            if (Mathf.Abs(content.anchoredPosition.y - scrollHeight) < 1.0f)
            {
                _scrollDown = false;
            }
        }

        private IEnumerator LoadPack(ProgressState state)
        {
            // Polls every half second until payments are initialized; there is no time limit here.
            while (!MobilePayments.instance.isInitialized)
            {
                yield return new WaitForSeconds(0.5f);
            }
            // Missing album data or an empty offer sku fails the task with an error that names
            // which check failed, and the pack widget is left as it was.
            if (PlayerStats.readOnly.albums == null ||
                string.IsNullOrEmpty(PlayerStats.readOnly.albums.offerPackSku))
            {
                state.error = "Failed load pack in AlbumsScreenView";
                if (PlayerStats.readOnly.albums == null)
                {
                    state.error += " PlayerStats.readOnly.albums == null";
                }
                else if (string.IsNullOrEmpty(PlayerStats.readOnly.albums.offerPackSku))
                {
                    state.error +=
                        " string.IsNullOrEmpty(PlayerStats.readOnly.albums.offerPackSku)";
                }
                yield break;
            }
            var packs = MobilePayments.instance.GetPacksData().ToList();
            var pack = packs.Find(x => x.pack.sku == PlayerStats.readOnly.albums.offerPackSku);
            // An sku not found among the loaded packs hides the widget but still completes the
            // task.
            if (pack != null)
            {
                _bankPack.gameObject.SetActive(true);
                _bankPack.SetDataWithSticker(pack);
                // Buy presses go to the view model's PurchasePack with the sku and bonuses; bonus
                // presses only log a statistic there.
                _bankPack.buyPack = OnPurchasePackPressed;
                _bankPack.onBonusButtonPressed = OnBonusButtonPressed;
            }
            else
            {
                _bankPack.gameObject.SetActive(false);
            }
            state.Complete();
        }

        private void OnPurchasePackPressed(string sku, SaleBonus bonuses, Action onSucceed, Action<string> onFailed)
        {
            _viewModel.PurchasePack(sku, bonuses, onSucceed, onFailed);
        }

        private void OnBonusButtonPressed(string sku)
        {
            _viewModel.BonusButtonAction(sku);
        }
    }
}
