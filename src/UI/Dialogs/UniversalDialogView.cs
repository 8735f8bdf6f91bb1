/*
 * Fills a generic popup from PopupSimpleShow data: title, body and button texts, header and body
 * images loaded from templates, and an optional non-closable mode and store action.
 */
using Kiss.Config;
using Kiss.Network.Events;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class UniversalDialogView : AnimatedAppearDialogView<UniversalDialog>
    {
        [SerializeField]
        private Text titleText;
        [SerializeField]
        private Text descriptionText;
        [SerializeField]
        private Text buttonText;
        [SerializeField]
        private RemoteRawImage titleImg;
        [SerializeField]
        private RemoteRawImage bodyImg;
        [SerializeField]
        private Button exitBtn;
        [SerializeField]
        private Button backBtn;
        [SerializeField]
        private Button actionBtn;

        public UniversalDialogView() : base()
        {
        }

        public void Initialize(PopupSimpleShow popupData)
        {
            titleText.text = popupData.headerText;
            descriptionText.text = popupData.bodyText;
            buttonText.text = popupData.buttonText;
            string headerImage = popupData.headerImageTemplate;
            // Both image templates get the same {resolution} value, the current resolution name.
            string headerImageScale = Kiss.Utils.Resolution.currentName;
            headerImage = headerImage.Replace("{resolution}", headerImageScale);
            titleImg.Load(headerImage);

            string imgUrl = popupData.bodyImageTemplate;
            imgUrl = imgUrl.Replace("{resolution}", headerImageScale);
            bodyImg.Load(imgUrl);

            // Non-closable popups hide the exit button, disable the back button component and tell
            // the model to block closing.
            if (popupData.type == PopupSimpleShow.Types.notClosed)
            {
                exitBtn.gameObject.SetActive(false);
                backBtn.enabled = false;
                _model.BlockClosing();
            }
            // Only the store action wires the action button.
            if (popupData.action == PopupSimpleShow.Actions.store)
            {
                actionBtn.onClick.AddListener(OpenAppInStore);
            }
        }

        /// <summary>
        /// Opens the store URL from the game config, then hides the dialog.
        /// </summary>
        private void OpenAppInStore()
        {
            Application.OpenURL(GameConfig.instance.GetStoreUrl());
            Hide();
        }
    }
}
