/*
 * Builds and places the bonus-contents popup for a pack tile. Initialize filters out ignored
 * product types, returns the previous build's widgets to pools, packs each product into rows of
 * three slots and resizes the popup to the row count. Initialize must run before a show, because
 * it supplies the popup and viewport rects that placement reads. Showing and hiding are driven by
 * the animator's visible flag, and a normal show first places the popup below its parent, then
 * flips it above when its bottom would fall below the viewport. Awake caches the grid used for
 * sizing.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Kiss.Config;
using Kiss.Utils;
using UnityEngine.UI;

namespace Kiss.UI.CoinsStore
{
    [RequireComponent(typeof(RectTransform))]
    public class BankPopupBonus : ValidateMonoBehaviour
    {
        /// <summary>
        /// Offset of the popup from its anchor; the y sign is forced negative when the popup sits
        /// below and positive when it is flipped above.
        /// </summary>
        const float _defaultX = -60f;
        const float _defaultY = -40f;

        [SerializeField] List<GameObject> _lineWidgetsPool;
        [SerializeField] List<BankPopupBonusWidget> _bonusWidgetsPool;
        [SerializeField] List<BankPopupBonusWidget> _bonusLongWidgetsPool;

        /// <summary>
        /// Products of these types fill a whole three-slot row; other products take one slot.
        /// </summary>
        [SerializeField] List<ProductType> _longProductsTypes;
        [SerializeField] List<ProductType> _ignoreBonusProducts;

        [SerializeField] GameObject _popupLineWidget;
        [SerializeField] GameObject _popupElementWidget;
        [SerializeField] GameObject _popupElementWidgetLong;

        [Space(10)]
        [SerializeField] GameObject _infoPopup;
        [SerializeField] RectTransform _infoPopupArrow;
        [SerializeField] Animator _popupAnimator;

        float _popupHeight = 120f;

        ProductsPack _initializedPack;
        RectTransform _viewportRT;

        RectTransform _infoPopupViewport;

        List<GameObject> _lineWidgetsOnScene = new List<GameObject>();
        List<BankPopupBonusWidget> _bonusWidgetsOnScene = new List<BankPopupBonusWidget>();
        List<BankPopupBonusWidget> _bonusLongWidgetsOnScene = new List<BankPopupBonusWidget>();

        public void Initialize(ProductsPack pack, RectTransform viewportRT)
        {
            // A repeated call for the pack already shown keeps the existing widgets.
            if (pack == null || pack.saleBonus == null || _initializedPack == pack)
                return;

            var products = pack.saleBonus.products.Where(x => !_ignoreBonusProducts.Contains(x.productId)).ToList();

            ResetWidgets();

            _infoPopupViewport = GetComponent<RectTransform>();
            _viewportRT = viewportRT;

            // Free slots left in each row, index-aligned with _lineWidgetsOnScene.
            var emptyPlaces = new List<int>();

            for(int i = 0; i < products.Count; i++)
            {
                var productType = products[i].productId;
                var widget = GetWidget(products[i]);

                var needPlace = _longProductsTypes.Contains(productType) ? 3 : 1;

                // First fit: the product goes into the earliest row with enough free slots. For
                // example, short, long, short puts the first short in row 0 (2 free), the long in
                // row 1 (0 free), and the last short back in row 0.
                int index = emptyPlaces.FindIndex(x => x >= needPlace);

                if (index == -1)
                {
                    GameObject lineWidget = null;
                    // Rows come from the pool before new ones are instantiated from the prefab.
                    if (_lineWidgetsPool.Count > 0)
                    {
                        lineWidget = _lineWidgetsPool[0];
                        _lineWidgetsPool.RemoveAt(0);
                    }
                    else
                    {
                        lineWidget = Instantiate(_popupLineWidget);
                    }

                    _lineWidgetsOnScene.Add(lineWidget);

                    lineWidget.transform.SetParent(_infoPopup.transform);
                    lineWidget.transform.localScale = new Vector3(1, 1, 1);

                    lineWidget.SetActive(true);

                    emptyPlaces.Add(3);

                    index = emptyPlaces.Count - 1;
                }

                widget.transform.SetParent(_lineWidgetsOnScene[index].transform);
                widget.transform.localScale = new Vector3(1, 1, 1);

                emptyPlaces[index] -= needPlace;
            }

            // SetPopupSize reads popupGrid, which Awake caches.
            SetPopupSize(_lineWidgetsOnScene);

            _initializedPack = pack;
        }

        /// <summary>
        /// Toggles on the animator's visible parameter, so a second press hides the popup.
        /// </summary>
        public void OnInfoButtonPressed()
        {
            if (_popupAnimator.GetBool("visible"))
            {
                HidePopup();
            }
            else
            {
                ShowPopup();
            }
        }

        public void OnInfoButtonImmobilizePressed()
        {
            if (_popupAnimator.GetBool("visible"))
            {
                HidePopup();
            }
            else
            {
                ShowPopup(true);
            }
        }

        private RectTransform popupRect;
        private UnityEngine.UI.GridLayoutGroup popupGrid;

        void Awake()
        {
            popupRect = _infoPopup.GetComponent<RectTransform>();
            popupGrid = _infoPopup.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        }

        private void ShowPopup(bool dontMove = false)
        {
            if (!dontMove)
                SetPopupPlace();

            _popupAnimator.SetBool("visible", true);
        }

        private void HidePopup()
        {
            _popupAnimator.SetBool("visible", false);
        }

        /// <summary>
        /// Moves every active row and widget back to its pool and deactivates it; parents stay
        /// unchanged until the object is reused and reparented.
        /// </summary>
        private void ResetWidgets()
        {
            while (_lineWidgetsOnScene.Count > 0)
            {
                _lineWidgetsPool.Add(_lineWidgetsOnScene[0]);
                _lineWidgetsOnScene[0].gameObject.SetActive(false);
                _lineWidgetsOnScene.RemoveAt(0);
            }

            while (_bonusWidgetsOnScene.Count > 0)
            {
                _bonusWidgetsPool.Add(_bonusWidgetsOnScene[0]);
                _bonusWidgetsOnScene[0].gameObject.SetActive(false);
                _bonusWidgetsOnScene.RemoveAt(0);
            }
            
            while (_bonusLongWidgetsOnScene.Count > 0)
            {
                _bonusLongWidgetsPool.Add(_bonusLongWidgetsOnScene[0]);
                _bonusLongWidgetsOnScene[0].gameObject.SetActive(false);
                _bonusLongWidgetsOnScene.RemoveAt(0);
            }
        }

        /// <summary>
        /// Long product types draw from the long pool and prefab, other types from the regular
        /// ones; the widget is then activated and filled with the product's type and count.
        /// </summary>
        private GameObject GetWidget(SaleBonusProduct product)
        {
            BankPopupBonusWidget widget = null;
            if(_longProductsTypes.Contains(product.productId))
            {
                if (_bonusLongWidgetsPool.Count > 0)
                {
                    widget = _bonusLongWidgetsPool[0];
                    _bonusLongWidgetsPool.RemoveAt(0);
                }
                else
                {
                    widget = Instantiate(_popupElementWidgetLong).GetComponent<BankPopupBonusWidget>();
                }

                _bonusLongWidgetsOnScene.Add(widget);
            }
            else
            {

                if (_bonusWidgetsPool.Count > 0)
                {
                    widget = _bonusWidgetsPool[0];
                    _bonusWidgetsPool.RemoveAt(0);
                }
                else
                {
                    widget = Instantiate(_popupElementWidget).GetComponent<BankPopupBonusWidget>();
                }

                _bonusWidgetsOnScene.Add(widget);
            }

            widget.gameObject.SetActive(true);
            widget.Initialize(product.productId, product.count);

            return widget.gameObject;
        }

        /// <summary>
        /// Height is the rows of cells plus the gaps between rows plus the padding. With cell
        /// height 50, spacing 10 and padding 10 and 10, two rows give 100 + 10 + 20 = 130, and both
        /// the outer rect and the popup take that height.
        /// </summary>
        void SetPopupSize(List<GameObject> horLayout)
        {
            _popupHeight = popupGrid.cellSize.y * horLayout.Count +
                           popupGrid.spacing.y * (horLayout.Count - 1) +
                           popupGrid.padding.top + popupGrid.padding.bottom;

            _infoPopupViewport.sizeDelta = new Vector2(_infoPopupViewport.sizeDelta.x, _popupHeight);
            popupRect.sizeDelta = new Vector2(popupRect.sizeDelta.x, _popupHeight);
        }

        /// <summary>
        /// GetWorldCorners fills the bottom-left corner first, so index 0 compares the bottom edges
        /// of the popup and the viewport.
        /// </summary>
        void SetPopupPlace()
        {
            SetOriginalPopupPosition();

            Vector3[] worldCorners = new Vector3[4];
            _infoPopupViewport.GetWorldCorners(worldCorners);

            Vector3[] vpWorldCorners = new Vector3[4];
            _viewportRT.GetWorldCorners(vpWorldCorners);

            if (worldCorners[0].y < vpWorldCorners[0].y)
            {
                SetInversePopupPosition();
            }
        }

        /// <summary>
        /// Anchors the popup and arrow to the top with y = -40, so the popup hangs below its
        /// parent.
        /// </summary>
        void SetOriginalPopupPosition()
        {
            _infoPopupViewport.anchorMax = new Vector2(_infoPopupViewport.anchorMax.x, 1);
            _infoPopupViewport.anchorMin = new Vector2(_infoPopupViewport.anchorMin.x, 1);
            _infoPopupViewport.pivot = new Vector2(_infoPopupViewport.pivot.x, 1);
            _infoPopupViewport.anchoredPosition = new Vector2(_defaultX, -Mathf.Abs(_defaultY));

            _infoPopupArrow.anchorMax = new Vector2(_infoPopupArrow.anchorMax.x, 1);
            _infoPopupArrow.anchorMin = new Vector2(_infoPopupArrow.anchorMin.x, 1);
            _infoPopupArrow.anchoredPosition = new Vector2(_infoPopupArrow.anchoredPosition.x, -1);
            _infoPopupArrow.localScale = new Vector3(1, 1, 1);
        }

        /// <summary>
        /// Mirrors the original placement: anchored to the bottom at y = 40, with the arrow flipped
        /// vertically through a -1 y scale.
        /// </summary>
        void SetInversePopupPosition()
        {
            _infoPopupViewport.anchorMax = new Vector2(_infoPopupViewport.anchorMax.x, 0);
            _infoPopupViewport.anchorMin = new Vector2(_infoPopupViewport.anchorMin.x, 0);
            _infoPopupViewport.pivot = new Vector2(_infoPopupViewport.pivot.x, 0);
            _infoPopupViewport.anchoredPosition = new Vector2(_defaultX, Mathf.Abs(_defaultY));


            _infoPopupArrow.anchorMax = new Vector2(_infoPopupArrow.anchorMax.x, 0);
            _infoPopupArrow.anchorMin = new Vector2(_infoPopupArrow.anchorMin.x, 0);
            _infoPopupArrow.anchoredPosition = new Vector2(_infoPopupArrow.anchoredPosition.x, 2);
            _infoPopupArrow.localScale = new Vector3(1, -1, 1);
        }
    }
}
