/*
 * Shows a product reward as a remotely loaded image with a count caption, and keeps the product
 * type and count for callers.
 */
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Leagues
{
    /// <summary>
    /// Отображение приза в виде продукта (базового)
    /// </summary>
    public class ProductRewardSlot : ValidateMonoBehaviour
    {
        [SerializeField]
        private RemoteRawImage  _icon = null;
        [SerializeField]
        private Text            _count = null;

        public ProductType productType { get; private set; }

        public int count { get; private set; }

        public RemoteRawImage icon
        {
            get
            {
                return _icon;
            }
        }

        public void Initialize(ProductType productType, int count, ProductSize size)
        {
            this._icon.Load(SingletonMonoBehaviour<Config.GameConfig>.instance.GetProductImageUrl(productType, size));

            // Premium counts are treated as seconds and shown as whole days. The division is
            // integer, so 172800 gives "2 d" and 100000 gives "1 d"; other products show the raw
            // count.
            string countCaption = productType == ProductType.Premium ? (Mathf.RoundToInt((float)(count / 60 / 60 / 24)) + " " + LocalizationData.instance.GetString("day_short", "d")) : count.ToString();

            this._count.text = countCaption;

            this.productType = productType;
            this.count = count;
        }
    }
}
