/*
 * View for the x2 sale. It exposes its serialized timer to the dialog and sets the timer's end
 * time. Its buy button asks the dialog to open the coins shop and then hides the view.
 */
using System;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    public class SalesX2DialogView : AnimatedAppearDialogView<SalesX2Dialog>
    {
        #region SerializedFields
        [SerializeField]
        private Timer _timer;
        #endregion

        #region Properties
        public Timer timer
        {
            get { return _timer; }
        }
        #endregion


        #region Public Functions
        public void Initialize(DateTime timeEnd)
        {
            _timer.endTime = timeEnd;
        }

        public void BuyCoins()
        {
            _model.GoToCoinsShop();
            Hide();
        }
        #endregion
    }
}
