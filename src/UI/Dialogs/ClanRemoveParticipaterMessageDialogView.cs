/*
 * Fills a yes/no dialog from ClanRemoveParticipaterData: four texts, then fresh listeners on all
 * four buttons. Back and close always hide the dialog. Yes and no run their callbacks, or hide the
 * dialog when a callback is null.
 */
using Kiss.Advertisement;
using Kiss.Player;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class ClanRemoveParticipaterMessageDialogView:AnimatedAppearDialogView<ClanRemoveParticipaterMessageDialog>
    {
        [Header("Controls")]        
        [SerializeField] private Text _title = null;
        [SerializeField] private Text _description = null;
        [SerializeField] private Button _buttonYes = null;
        [SerializeField] private Text _buttonYesName = null;
        [SerializeField] private Button _buttonNo = null;
        [SerializeField] private Text _buttonNoName = null;
        [SerializeField] private Button _backButton = null;
        [SerializeField] private Button _closeButton = null;

        public void Initialize(ClanRemoveParticipaterData data)
        {
            _title.text = data.title;
            _description.text = data.description;
            _buttonYesName.text = data.buttonYes;
            _buttonNoName.text = data.buttonNo;
            
            // Clear all listeners
            _buttonYes.onClick.RemoveAllListeners();
            _buttonNo.onClick.RemoveAllListeners();
            _backButton.onClick.RemoveAllListeners();
            _closeButton.onClick.RemoveAllListeners();

            // Set button action
            _backButton.onClick.AddListener(this.Hide);
            _closeButton.onClick.AddListener(this.Hide);
            
            // With a callback set, pressing yes runs only that callback, so the dialog stays open
            // unless the callback closes it.
            if (data.onButtonYesPressed == null)
            {
                _buttonYes.onClick.AddListener(this.Hide);
            }
            else
            {
                // The Invoke method group binds the delegate held now, so later changes to data do
                // not affect the button.
                _buttonYes.onClick.AddListener(data.onButtonYesPressed.Invoke);
            }
            // The no button follows the same rule.
            if (data.onButtonNoPressed == null)
            {
                _buttonNo.onClick.AddListener(this.Hide);
            }
            else
            {
                _buttonNo.onClick.AddListener(data.onButtonNoPressed.Invoke);
            }

        }
    }
}
