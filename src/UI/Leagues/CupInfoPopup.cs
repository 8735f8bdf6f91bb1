/*
 * Arrow popup listing three star prices: the first three entries of the array are written into
 * three labels before the popup shows at the given rect, so the array needs at least three
 * elements.
 */
using Kiss.Leagues;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Leagues
{
    public class CupInfoPopup: PopupWithArrow {
        #region Serialization

        [SerializeField]
        private Text _stars1;
        [SerializeField]
        private Text _stars2;
        [SerializeField]
        private Text _stars3;

        #endregion

        public void Show (int[] starPrices, Rect rect) {
            InitializeStars(starPrices[0], this._stars1);
            InitializeStars(starPrices[1], this._stars2);
            InitializeStars(starPrices[2], this._stars3);

            base.Show(rect);
        }
        
        private void InitializeStars(int cost, Text stars) {
            stars.text = cost.ToString();
        }

    }
}
