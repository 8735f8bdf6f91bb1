/*
 * View for the connection error: the retry button asks the model to reconnect and closes the
 * dialog. The error description is shown only in debug builds and is hidden otherwise.
 */
using Kiss.Config;
using UnityEngine.UI;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    public class BackendConnectionErrorDialogView : AnimatedAppearDialogView<BackendConnectionErrorDialog>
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
                _description.gameObject.SetActive(false);
            }
        }
    }
}
