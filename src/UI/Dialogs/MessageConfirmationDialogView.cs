/*
 * Shows a yes/no confirmation built from a data object passed as the show parameter. The dialog is
 * not queued. After the base show it hands the data to the view, which sets the texts, sends an
 * optional statistic and rewires both buttons. A parameter of any other type leaves the view
 * unchanged.
 */
using System;
using System.Collections;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    /// <summary>
    /// The yes action is required; the no action, the button labels and the statistic key are
    /// optional.
    /// </summary>
    public class MessageConfirmationDialogData
    {
        public string   title;
        public string   description;
        public string   buttonTextYes;
        public string   buttonTextNo;
        public Action   onButtonYesPressed;
        public Action   onButtonNoPressed;
        public bool     hideAnyway;
        public string   onShownStatisticKey;
    }

    [DialogResource("MessageConfirmationDlg", typeof(MessageConfirmationDialogView))]
    public class MessageConfirmationDialog : ADialogWithStatistics<MessageConfirmationDialogView>
    {
        public override bool queued {
            get {
                return false;
            }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            if (parameter is MessageConfirmationDialogData)
            {
                var data = (MessageConfirmationDialogData)parameter;
                _view.Initialize(data);
            }
        }
    }

    public class MessageConfirmationDialogView : AnimatedAppearDialogView<MessageConfirmationDialog>
    {
        [SerializeField] private TextWithImages _title;
        [SerializeField] private TextWithImages _description;
        [SerializeField] private Text _buttonYesTxt;
        [SerializeField] private Text _buttonNoTxt;
        [SerializeField] private Button _yesButton;
        [SerializeField] private Button _noButton;

        public void Initialize(MessageConfirmationDialogData data)
        {
            // Without a yes action nothing is set up, so texts and listeners from any earlier show
            // stay in place.
            if (data.onButtonYesPressed == null)
            {
                Debug.LogError("Action for \"Yes\" button is null!");
                return;
            }

            if (!string.IsNullOrEmpty(data.onShownStatisticKey))
            {
                Statistic.Send(data.onShownStatisticKey);
            }

            _title.textWithImages = data.title;
            _description.textWithImages = data.description;
            // Null or empty labels fall back to the localized yes and no strings.
            _buttonYesTxt.text = !string.IsNullOrEmpty(data.buttonTextYes) ? data.buttonTextYes : LocalizationData.instance.GetString("yes", "Yes");
            _buttonNoTxt.text = !string.IsNullOrEmpty(data.buttonTextNo) ? data.buttonTextNo : LocalizationData.instance.GetString("no", "No");

            // Clearing first stops actions from an earlier show from firing again on a reused
            // view.
            _yesButton.onClick.RemoveAllListeners();
            _noButton.onClick.RemoveAllListeners();
           
            // The yes action runs before the dialog hides, following listener order.
            _yesButton.onClick.AddListener(data.onButtonYesPressed.Invoke);
            _yesButton.onClick.AddListener(Hide);

            // With no no-action the button just hides the dialog; with one, it runs that action
            // and hides only when hideAnyway is set.
            _noButton.onClick.AddListener(data.onButtonNoPressed == null ? new UnityEngine.Events.UnityAction(Hide) : data.onButtonNoPressed.Invoke);

            if (data.hideAnyway)
            {
                _noButton.onClick.AddListener(Hide);
            }
        }
    }
}
