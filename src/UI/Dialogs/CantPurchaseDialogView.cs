/*
 * Failed-purchase view that shows the item name. The support button opens the feedback screen
 * through the loading screen, passing "Order id: " plus the stored transaction id, then closes the
 * dialog.
 */
using Mellemex.Utils;
using Kiss.UI.Support;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class CantPurchaseDialogView : AnimatedAppearDialogView<CantPurchaseDialog>
    {
        [SerializeField]
        Text _itemName;

        /// <summary>
        /// Set by the dialog from the transaction id; left as it was when no purchase info is
        /// passed.
        /// </summary>
        public string orderId;

        public string itemName
        {
            set
            {
                _itemName.text = value;
            }
        }

        public void OnSupportPressed()
        {
            var goToSupportTask = new Mellemex.Utils.FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<FeedbackScreen>, "Order id: " + orderId);
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(goToSupportTask);
            Hide();
        }
    }
}
