/*
 * Shows a single-button message dialog from a data object given as the show parameter. The dialog
 * is not queued. The view sets the texts and rewires the main, back and close buttons, choosing
 * between plain hiding and the caller's action.
 */
using System;
using System.Collections;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class MessageDialogData
    {
        public string   title;
        public string   description;
        public string   button;
        public Action   onButtonPressed;
        /// <summary>
        /// When true, back and close run the same action as the main button instead of hiding.
        /// </summary>
        public bool     isSameLogicForHideButton;
    }

    [DialogResource("MessageDlg", typeof(MessageDialogView))]
    public class MessageDialog : ADialogWithStatistics<MessageDialogView>
    {
        public override bool queued {
            get {
                return false;
            }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            if (parameter is MessageDialogData)
            {
                var data = (MessageDialogData)parameter;
                _view.Initialize(data);
            }
        }
    }

    public class MessageDialogView : AnimatedAppearDialogView<MessageDialog>
    {
        [SerializeField] private Text   _title;
        [SerializeField] private Text   _description;
        [SerializeField] private Text   _buttonTxt;
        [SerializeField] private Button _button;
        [SerializeField] private Button _backButton;
        [SerializeField] private Button _closeButton;

        public void Initialize(MessageDialogData data)
        {
            _title.text = data.title;
            _description.text = data.description;
            _buttonTxt.text = data.button;
            _button.onClick.RemoveAllListeners();
            _backButton.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();

            // With no action, all three buttons just hide the dialog.
            if (data.onButtonPressed == null)
            {
                _button.onClick.AddListener(Hide);
                _backButton.onClick.AddListener(Hide);
                _closeButton.onClick.AddListener(Hide);
            }
            else
            {
                // One wrapped delegate is reused, so the same listener instance goes onto each
                // button that shares it.
                var buttonSystem = new UnityEngine.Events.UnityAction(data.onButtonPressed.Invoke);
                _button.onClick.AddListener(buttonSystem);

                if (data.isSameLogicForHideButton)
                {
                    // None of the three buttons hides the dialog in this case; only the action can
                    // close it.
                    _backButton.onClick.AddListener(buttonSystem);
                    _closeButton.onClick.AddListener(buttonSystem);
                    return;
                }

                // Otherwise the main button runs only the action, without hiding, while back and
                // close just hide.
                _backButton.onClick.AddListener(Hide);
                _closeButton.onClick.AddListener(Hide);
            }
        }
    }
}
