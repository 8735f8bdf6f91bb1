/*
 * Shows one preset OfferItem for each active sale. On show and on every offer update it hides all
 * items and clears their click listeners. It then shows and wires the active items with their
 * countdowns and hands them to the grid layout. With no active sales the dialog hides itself. A
 * click routes by sale type to the model and then closes the dialog.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Kiss.UI.Dialogs
{
    public class OffersBlockDialogView : CustomVisualizationDialogView<OffersBlockDialog>
    {
        [SerializeField] private VerticalGridLayout _verticalGridLayout;

        /// <summary>
        /// Maps sale types to scene items. Every active sale type needs an entry here, or First in
        /// ShowItems throws InvalidOperationException.
        /// </summary>
        [SerializeField] private List<OfferItem> _offers = new List<OfferItem>();

        private List<OffersSales> _activeSales;

        private void Initialize()
        {
            _activeSales = OffersController.instance.GetActiveSales();
            // With nothing to offer, the dialog closes at once instead of showing empty.
            if(_activeSales.Count == 0)
            {
                Hide();
                return;
            }
            HideAll();
            ShowItems();
        }

        public void UpdateOffers()
        {
            Initialize();
        }

        public override void OnShow()
        {
            base.OnShow();
            Initialize();
        }

        void HideAll()
        {
            foreach(var offer in _offers)
            {
                offer.saleOfferItem.Hide();
                offer.saleOfferItem.button.onClick.RemoveAllListeners();
            }
        }

        void ShowItems()
        {
            // Sized to the active sales, so the layout gets exactly the shown items in sale order.
            GameObject[] objects = new GameObject[_activeSales.Count];
            int index = 0;
            foreach(var sale in _activeSales)
            {
                var offer = _offers.First(x => x.type == sale);
                offer.saleOfferItem.button.onClick.RemoveAllListeners();
                // Each foreach iteration has its own offer variable, so each button opens its own
                // offer.
                offer.saleOfferItem.button.onClick.AddListener(() => OnOfferClick(offer));
                objects[index] = offer.saleOfferItem.gameObject;
                // The item's countdown ends at the sale's end time. SaleOfferItem hides itself
                // when that countdown ends.
                offer.saleOfferItem.Show(OffersController.instance.GetOfferTimer(sale));
                index++;
            }
            _verticalGridLayout.Initialize(objects);
        }

        void OnOfferClick(OfferItem offer)
        {
            switch (offer.type)
            {
                case OffersSales.kiss2:
                    _model.ShowKissDialog();
                    break;
                case OffersSales.magicBox:
                    _model.ShowMagicBoxDialog();
                    break;
                case OffersSales.sale30:
                    _model.ShowCoinsSaleDialog();
                    break;
                case OffersSales.niceGoldenRush:
                    _model.ShowNiceOffersDialog(Config.NiceOfferType.goldRush);
                    break;
                case OffersSales.niceSuperStyle:
                    _model.ShowNiceOffersDialog(Config.NiceOfferType.superStyle);
                    break;
                case OffersSales.niceLordOfTheRoom:
                    _model.ShowNiceOffersDialog(Config.NiceOfferType.roomMaster);
                    break;
                // Unmatched types open nothing but still close the dialog below.
                default: break;
            }
            Hide();
        }
    }

    /// <summary>
    /// Serializable so the offer list can be filled in Unity's inspector.
    /// </summary>
    [System.Serializable]
    public class OfferItem
    {
        public OffersSales type;
        public SaleOfferItem saleOfferItem;
    }
}
