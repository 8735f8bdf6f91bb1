/*
 * Bank dialog view. Initialize subscribes to pack updates and refills the grid, reusing hidden
 * pack cells from a pool before creating new ones from the prefab. A refill returns every cell on
 * screen to the pool and waits on the loading spinner for the payments service. It then lays out
 * one cell per pack, sets up the ad panel and sizes the scroll area. Update notices wait until no
 * coin animation is playing, and closing the dialog asks the model once about the magic boxes
 * dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Advertisement;
using Kiss.Config;
using Kiss.UI.CoinsStore;
using Kiss.IAP;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class BankDialogView : AnimatedAppearDialogView<BankDialog>
    {
        [SerializeField] private GameObject _cellPrefab;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private GridLayoutGroup _contentGrid;
        [SerializeField] private List<BankPack> _packsPool;
        [SerializeField] private float _maxVieportHeight;
        [SerializeField] private LoadingSpinner _loadingSpinner;
        [SerializeField] private RectTransform _adsPanel;

        private List<BankPack> _packsOnScreen = new List<BankPack>();
        private RectTransform _scrollRT;
        private LayoutElement _adsElement;
        private int _packsAmount;

        public bool isCoinsAnimating
        {
            get
            {
                return _packsOnScreen.Any(x => x.isCoinsAnimationPlaying);
            }
        }

        public void Initialize()
        {
            _scrollRT = _scrollRect.GetComponent<RectTransform>();
            _adsElement = _adsPanel.GetComponent<LayoutElement>();

            UpdatePacksNow();
            // Removing before adding keeps a single subscription, since the view survives hides
            // and Initialize runs on every show.
            MobilePayments.instance.packsUpdated -= UpdatePacks;
            MobilePayments.instance.packsUpdated += UpdatePacks;
        }

        public override void OnShow()
        {
            base.OnShow();
            // Same pattern here; the handler also removes itself when it fires, so it runs once
            // per hide.
            onHidingAnimationComplete -= OnHidingAnimationComplete;
            onHidingAnimationComplete += OnHidingAnimationComplete;
        }

        public override void OnHide()
        {
            base.OnHide();
            foreach (var elem in _packsOnScreen)
            {
                elem.CancelCoinsAnimation();
            }
        }

        private void UpdatePacks()
        {
            CoroutinesHost.StartCoroutine(UpdatePacksAfterCoinsAnimation());
        }

        private void UpdatePacksNow()
        {
            if (_packsOnScreen.Count > 0)
            {
                RemoveAllPacks();
            }
            _loadingSpinner.ShowImmediate(new FunctionalTask(state => SetProductPacks(state)));
        }

        private IEnumerator UpdatePacksAfterCoinsAnimation()
        {
            // A rebuild would deactivate the animating cells, so this checks once per frame until
            // none is playing.
            while (isCoinsAnimating)
            {
                yield return new WaitForEndOfFrame();
            }
            UpdatePacksNow();
        }

        private void UpdateContentRect()
        {
            var adsHeight = _adsElement.preferredHeight;
            if (!Advertising.instance.IsAdPointActive("coins_store"))
                adsHeight = 0;

            // Rows are ceil(packs / columns). With cell 200, spacing 20, 5 packs in 2 columns and
            // a 150 ad panel, the height is 220 * 3 + 150 = 810.
            float allHeight = (_contentGrid.cellSize.y + _contentGrid.spacing.y) * Mathf.Ceil((float) _packsAmount / (float) _contentGrid.constraintCount) + adsHeight;
            // Content taller than _maxVieportHeight clamps the area to that height and enables
            // scrolling; otherwise the area fits the content exactly with scrolling off.
            if (allHeight > _maxVieportHeight)
            {
                _scrollRT.sizeDelta = new Vector2(_scrollRT.sizeDelta.x, _maxVieportHeight);
                _scrollRect.enabled = true;
            }
            else
            {
                _scrollRT.sizeDelta = new Vector2(_scrollRT.sizeDelta.x, allHeight);
                _scrollRect.enabled = false;
            }
        }

        private void RemoveAllPacks()
        {
            while (_packsOnScreen.Count > 0)
            {
                // The null check covers cells whose object Unity has destroyed; the cell goes back
                // to the pool either way.
                if (_packsOnScreen[0].gameObject != null)
                {
                    _packsOnScreen[0].gameObject.SetActive(false);
                }
                _packsPool.Add(_packsOnScreen[0]);
                _packsOnScreen.RemoveAt(0);
            }
        }

        private IEnumerator SetProductPacks(ProgressState state)
        {
            // Polls every half second until the payments service is initialized.
            while (!MobilePayments.instance.isInitialized)
            {
                yield return new WaitForSeconds(0.5f);
            }

            var packs = MobilePayments.instance.GetPacksData();
            _packsAmount = 0;
            foreach (var elem in packs)
            {
                BankPack iapButton = null;
                if (_packsPool.Count > 0)
                {
                    iapButton = _packsPool[0];
                    _packsPool.RemoveAt(0);
                }
                else
                {
                    iapButton = Instantiate(_cellPrefab.gameObject).GetComponent<BankPack>();
                }

                // The sibling index follows pack order, so cells appear in the order GetPacksData
                // returns.
                iapButton.transform.SetSiblingIndex(_packsAmount);
                _packsAmount++;
                iapButton.gameObject.SetActive(true);
                iapButton.SetData(elem, _scrollRect.viewport);
                iapButton.buyPack = OnPurchasePackPressed;
                iapButton.onBonusButtonPressed = OnBonusButtonPressed;
                // Reparenting with worldPositionStays false lets the grid lay the cell out in
                // local space.
                iapButton.transform.SetParent(_contentGrid.transform, false);
                _packsOnScreen.Add(iapButton);
            }

            CheckAds();
            UpdateContentRect();

            // Completing the state lets the spinner finish its task.
            state.Complete();
        }

        private void CheckAds()
        {
            int adCount = 0;
            Advertisement.AdPoint adPoint = null;
            if (GameConfig.instance.adPoints != null)
            {
                adPoint = GameConfig.instance.adPoints.FirstOrDefault(x => x.point == "coins_store");
            }
            // Without a configured coins_store point, the ad offer shows a count of 1.
            adCount = adPoint != null ? adPoint.count : 1;
         
            var adsPack = _adsPanel.GetComponentInChildren<AdsPack>(true);
            // The panel is shown only when that ad point is active, matching the ad height that
            // UpdateContentRect counts.
            _adsPanel.gameObject.SetActive(Advertising.instance.IsAdPointActive("coins_store"));
            adsPack.Setup(adCount);
        }

        private void OnPurchasePackPressed(string sku, Kiss.Config.SaleBonus bonuses, System.Action onSucceed, System.Action<string> onFailed)
        {
            _model.PurchasePack(sku, bonuses, onSucceed, onFailed);
        }

        private void OnBonusButtonPressed(string sku)
        {
            _model.BonusButtonAction(sku);
        }

        private void OnHidingAnimationComplete()
        {
            onHidingAnimationComplete -= OnHidingAnimationComplete;
            _model.CheckMagicBoxDialog();
        }

        private void OnDestroy()
        {
            // Unsubscribes from the shared payments service when the view is destroyed.
            MobilePayments.instance.packsUpdated -= UpdatePacks;
        }
    }
}
