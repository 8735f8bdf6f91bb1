/*
 * Builds the lobby's horizontal sale slider from the slide config held by SalesSliderController.
 * Initialize first trims extra slide objects, then reuses or instantiates one slide per configured
 * sale and fills its image, title, type and press handler. It refreshes the pager layout at the
 * end. The "offers_block" slide gets the nearest offer end time, or is destroyed when offers are
 * inactive. Awake has to run before Initialize, because it fetches the pager that Initialize uses.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Lobby
{
    public class SaleSlidesScroll : MonoBehaviour
    {
        [SerializeField] private GameObject _salePrefab;
        [SerializeField] private Transform _saleContainer;
        [SerializeField] private GameObject _back;
        [SerializeField] private GameObject _backDefault;

        private HorizontalPager _pager;

        /// <summary>
        /// During the fill loop, slide i shows config.sales[i]; this alignment is why slide removal
        /// waits until the loop ends.
        /// </summary>
        private List<SaleSlidesItem> _saleSlides = new List<SaleSlidesItem>();

        public HorizontalPager pager
        {
            get { return _pager; }
        }

        public event Action<SaleSlide> onSaleSlidePressed;

        public void Initialize()
        {
            RemoveUnusedWidgets();
            SaleSlidesConfig config = SingletonMonoBehaviour<SalesSliderController>.instance.saleSlidesConfig;
            // A missing config or sales list leaves the existing slides and layout untouched.
            if (config == null || config.sales == null)
                return;

            // Shows the normal background when there are slides and the default background when
            // the list is empty.
            bool isEmptySlides = config.sales.Count == 0;
            _back.SetActive(!isEmptySlides);
            _backDefault.SetActive(isEmptySlides);

            // Only one index is recorded; if several inactive offer slides existed, only the last
            // would be removed.
            int indexToKill = -1;
            for (int i = 0; i < config.sales.Count; i++)
            {
                SaleSlide sale = config.sales[i];
                // Extra slides are created on demand: with 2 existing slides and 4 sales, new ones
                // are instantiated for i = 2 and 3. The prefab must carry SaleSlidesItem.
                if (i >= _saleSlides.Count)
                {
                    _saleSlides.Add(Instantiate(_salePrefab, _saleContainer).GetComponent<SaleSlidesItem>());
                }
                if (sale.type == "super_premium")
                {
                    Transform rect = _saleSlides[i].remoteRawImage.transform;
                    // Resets only the image's local y (z becomes 0) for the super premium slide.
                    rect.localPosition = new Vector3(rect.localPosition.x, 0);
                }
                if (sale.type == "offers_block")
                {
                    if (SingletonMonoBehaviour<OffersController>.instance.isActive)
                    {
                        _saleSlides[i].timer.endTime = SingletonMonoBehaviour<OffersController>.instance.GetNearestEndTime();
                    }
                    else
                    {
                        indexToKill = i;   
                    }
                }

                // Slides are reused across calls, so old handlers are cleared before the new one
                // is added.
                _saleSlides[i].button.onClick.RemoveAllListeners();
                // sale is declared inside the loop body, so each closure captures its own slide's
                // config entry.
                _saleSlides[i].button.onClick.AddListener(
                    () =>
                    {
                        if (onSaleSlidePressed != null)
                        {
                            onSaleSlidePressed(sale);
                        }
                    });
                _saleSlides[i].remoteRawImage.Load(config.GetSaleSlideImageUrl(sale.type));
                _saleSlides[i].title.text = sale.title;
                _saleSlides[i].saleType = sale.type;
            }
            if (indexToKill != -1)
            {
                // Removed after the loop so indices stay aligned while filling; later slides shift
                // one place left.
                DestroyImmediate(_saleSlides[indexToKill].gameObject);
                _saleSlides.RemoveAt(indexToKill);
            }
            _pager.UpdatePagesLayout();
            _pager.UpdateClipping();
        }

        private void Awake()
        {
            _pager = GetComponent<HorizontalPager>();
        }

        private void UpdateOfferTimer()
        {
            // Updates the first slide whose type is "offers_block"; nothing happens if there is
            // none.
            SaleSlidesItem offerWidget = _saleSlides.Find(x => x.saleType == "offers_block");
            if (offerWidget != null) offerWidget.timer.endTime = SingletonMonoBehaviour<OffersController>.instance.GetNearestEndTime();
        }

        private void RemoveUnusedWidgets()
        {
            SaleSlidesConfig config = SingletonMonoBehaviour<SalesSliderController>.instance.saleSlidesConfig;
            if (config == null || config.sales == null)
                return;

            // Destroys slides from the end until the count matches the config; with 5 slides and 3
            // sales, 2 are destroyed. DestroyImmediate removes them before the pager layout is
            // rebuilt.
            while (_saleSlides.Count > config.sales.Count)
            {
                DestroyImmediate(_saleSlides[_saleSlides.Count - 1].gameObject);
                _saleSlides.RemoveAt(_saleSlides.Count - 1);
            }
        }
    }
}
