/*
 * Fills one bonus entry with the product's small remote image, its name from the config and, when
 * a count label exists, its count.
 */
using UnityEngine;
using Kiss.Config;
using Kiss.Utils;
using UnityEngine.UI;
using Mellemex.Utils;

namespace Kiss.UI.CoinsStore
{
    public class BankPopupBonusWidget : ValidateMonoBehaviour
    {
        [SerializeField] Text _name;
        [SerializeField] Text _count;
        [SerializeField] RemoteRawImage _icon;

        [Range(1, 3)]
        public int popupSize = 1;

        public void Initialize(ProductType productType, int count)
        {
            _icon.Load(GameConfig.instance.GetProductImageUrl(productType, ProductSize.small));

            if (_count != null)
            {
                _count.text = count.ToString();
            }
            _name.text = GameConfig.instance.GetProductName(productType);
        }
    }
}
