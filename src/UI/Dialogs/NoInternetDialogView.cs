/*
 * The retry button asks the dialog to reconnect and then closes the dialog. The description text
 * is shown only in debug builds.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Network;
using Mellemex.Utils;
using Mellemex.Socnet;

namespace Kiss.UI.Dialogs
{
    public class NoInternetDialogView : AnimatedAppearDialogView<NoInternetDialog>
    {
        [SerializeField]
        Text _description;

        public void OnRetryPressed()
        {
            _model.RetryConnection();
            Hide();
        }

        public void SetDescriptionText(string text)
        {
            if (Debug.isDebugBuild)
            {
                _description.text = text;
            }
            else
            {
                // In release builds the description object is hidden, so the text passed in is
                // never shown.
                _description.gameObject.SetActive(false);
            }
        }
    }
}
