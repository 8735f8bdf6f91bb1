/*
 * League sale badge driven by the sales controller's x2 league sale. Setup shows the badge with a
 * countdown to the sale's finish time while the sale is active and hides it otherwise, and a click
 * opens the sales dialog.
 */
using Kiss.Sales;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Leagues
{
    public class SaleStickerLeague : MonoBehaviour
    {
        [SerializeField]
        private Timer _timer = null;
        [SerializeField]
        private Animator _animator = null;

        private bool _isVisible;

        public Timer timer
        {
            get
            {
                return _timer;
            }
        }

        public bool isVisible
        {
            get
            {
                return _isVisible;
            }

            set
            {
                _animator.SetBool("visible", value);
                this._isVisible = value;
            }
        }

        public void Setup()
        {
            // The active state is read only when Setup runs, so Setup has to be called again for
            // the badge to follow a sale starting or ending.
            if (SingletonMonoBehaviour<SalesController>.instance.x2League.isActive)
            {
                this._timer.endTime = SingletonMonoBehaviour<SalesController>.instance.x2League.finishTime;
                isVisible = true;
            }
            else
            {
                isVisible = false;
            }
        }

        public void OnClickSaleSticker()
        {
            SingletonMonoBehaviour<UIManager>.instance.ShowDialog<SalesX2Dialog>();
        }
    }
}
