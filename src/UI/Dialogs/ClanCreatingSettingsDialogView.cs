/*
 * Drives the clan dialog in two modes: creating a new clan, or editing an existing clan's
 * settings. Initialize fills the localized error texts and the description limit from the clans
 * config. It then picks creating mode when no ClanSettingData is passed, and settings mode
 * otherwise. The chosen emblem id and privacy flag live in fields that the toggles, emblem updates
 * and both submit paths read. In creating mode, submitting disables the create button and only
 * ShowServerError turns it back on; in settings mode, the save button passes the values to the
 * data's callback and closes the dialog.
 */
using System.Linq;
using Kiss.Config;
using Kiss.InGameNotification;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class ClanCreatingSettingsDialogView : AnimatedAppearDialogView<ClanCreatingSettingsDialog>
    {
        [SerializeField]
        private Text _title;
        [SerializeField]
        private InputFieldEx _nameField;
        [SerializeField]
        private InputFieldEx _descriptionField;
        [SerializeField]
        private Button _createButton;
        [SerializeField]
        private Button _saveSettingBtn;
        [SerializeField]
        private GameObject _comment;
        [SerializeField]
        private RemoteRawImage _emblem;
        [SerializeField]
        private TextWithImages _createCost;
        [SerializeField]
        private Text _errorName;
        [SerializeField]
        private Text _errorDescription;
        [SerializeField]
        private PopupWithText _hint;
        [SerializeField]
        private RectTransform _hintButton;
        
        /// <summary>
        /// Evaluated when the component is constructed, so the GameConfig singleton must already
        /// exist at that point; without a clans config the id starts at 0.
        /// </summary>
        private int _emblemId = SingletonMonoBehaviour<GameConfig>.instance.clans != null
            ? SingletonMonoBehaviour<GameConfig>.instance.clans.defaultClanIcon
            : 0;

        /// <summary>
        /// False means an open club (toggle parameter 0) and true means a closed one (toggle
        /// parameter 1).
        /// </summary>
        private bool _isPrivateClub;

        private IInGameNotificationController _inGameNotificationController;
        
        public void Initialize(
            IInGameNotificationController inGameNotificationController, 
            ClanSettingData data = null)
        {
            _inGameNotificationController = inGameNotificationController;
            
            // The placeholders are filled from config below: min 3 and max 20 give "at least 3 and
            // not more than 20". Without a clans config, the raw {min} and {max} text stays
            // visible.
            _errorName.text = LocalizationData.instance.GetString("clan_naming_error", "The name of the club must be at least {min} and not more than {max} character in length");
            var clansConfig = SingletonMonoBehaviour<GameConfig>.instance.clans;
            if (clansConfig != null)
            {
                _errorName.text = _errorName.text
                    .Replace("{min}", clansConfig.minNameLength.ToString())
                    .Replace("{max}", clansConfig.maxNameLength.ToString());
            }

            _errorDescription.text = LocalizationData.instance.GetString("clan_descripting_error", "The description of the club must be no more than {max} characters in length");
            if (clansConfig != null)
            {
                _errorDescription.text = _errorDescription.text
                    .Replace("{max}", clansConfig.maxDescriptionLength.ToString());
            }

            // Limits typing in the field itself; the value 80 applies only when the clans config
            // is missing.
            _descriptionField.characterLimit = clansConfig != null ? clansConfig.maxDescriptionLength : 80;

            if (data == null)
            {
                SetCreatingMode();
            }
            else
            {
                SetSettingMode(data);
            }
        }

        public void OnEmblemSwitchButtonPressed()
        {
            _model.SwitchEmblem();
        }

        public void OnClanCreateButtonPressed()
        {
            // Field checks run before the money check, so invalid fields blink even when the
            // player is also short of money.
            if (!CheckFieldsValid())
            {
                return;
            }
            
            // Shortfall example: a cost of 500 with 120 money opens the not-enough-money dialog
            // with 380.
            if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money < (ulong)SingletonMonoBehaviour<GameConfig>.instance.clans.createCost)
            {
                ulong money = (ulong) (SingletonMonoBehaviour<GameConfig>.instance.clans.createCost - (long) ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money);
                SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.CreateClan, money);
                return;
            }
            
            // Disabled to block repeat submissions while the request runs; ShowServerError turns
            // it back on.
            _createButton.interactable = false;
            
            // Captures the current name, description, privacy flag and emblem id, and passes them
            // to the model's CreateClan when the task starts.
            var task = new FunctionalTaskWith4Parameters<string, string, bool, int>(
                _model.CreateClan, 
                _nameField.text,
                _descriptionField.text,
                _isPrivateClub,
                _emblemId);
            task.Start();
        }

        public void OnClanPrivacySelected(TogglePlus toggle)
        {
            // Skips events from toggles being switched off, so only the newly selected toggle sets
            // the flag; parameters other than 0 or 1 leave the flag unchanged.
            if (!toggle.isOn)
            {
                return;
            }
            if (toggle.parameter == 0)
            {
                _isPrivateClub = false;
            }
            else if (toggle.parameter == 1)
            {
                _isPrivateClub = true;
            }
        }

        public void ShowServerError(string typeError)
        {
            // Maps known server error codes to a notification or to a dedicated dialog; any
            // unrecognized code falls through to the generic failure message.
            if (typeError == ClanCreateJoinErrors.alreadyInClan)
            {
                _inGameNotificationController.notificationCreator.CreateNotification(
                    NotificationBuilder.CreateNotificationSetting()
                        .AddMessage(LocalizationData.instance.GetString("clan_create_error_already_in_clan", "You are already in the club"))
                        .Build());
            }
            else if (typeError == ClanCreateJoinErrors.duplicateClanName)
            {
                _inGameNotificationController.notificationCreator.CreateNotification(
                    NotificationBuilder.CreateNotificationSetting()
                        .AddMessage(LocalizationData.instance.GetString("clan_create_error_dublicate", "This name is already taken"))
                        .Build());
            }
            else if (typeError == ClanCreateJoinErrors.notEnoughMoney)
            {
                ulong money = (ulong) (SingletonMonoBehaviour<GameConfig>.instance.clans.createCost - (long) ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.money);
                SingletonMonoBehaviour<KissUI>.instance.ShowNotEnoughMoneyDialog(NotEnoughMoneyReason.CreateClan, money);
            }
            else if (typeError == ClanCreateJoinErrors.clanCooldown)
            {
                SingletonMonoBehaviour<KissUI>.instance.ShowClanCooldownErrorDialog();
            }
            else
            {
                _inGameNotificationController.notificationCreator.CreateNotification(
                    NotificationBuilder.CreateNotificationSetting()
                        .AddMessage(LocalizationData.instance.GetString("clan_create_error_failed", "An error occurred, please try again later"))
                        .Build());
            }

            // Reached after every branch, so the player can retry after any server error.
            _createButton.interactable = true;
        }

        public void SetEmblemId(int id)
        {
            // The id is stored even without a clans config; only loading the image needs the
            // config.
            _emblemId = id;

            if (SingletonMonoBehaviour<GameConfig>.instance.clans != null)
            {
                _emblem.Load(SingletonMonoBehaviour<GameConfig>.instance.clans.GetClanEmblemUrl(id));
            }
        }

        public void ShowHint()
        {
            // The popup is placed next to the hint button, using the button's rect expressed
            // relative to the screen-wide rect transform.
            _hint.Show(_hintButton.GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform),
                LocalizationData.instance.GetString("clan_creating_hint",
                    "Anyone who wishes to enter the club can enter. As a rule, this allows you to fill the club with players as quickly as possible.\nIn the closed same players can only get at the invitation of the club owner. In this version, you will only play with those with whom you want."));
        }

        private bool CheckFieldsValid()
        {
            // Both checks always run, with no early return, so every invalid field blinks at once.
            bool emptyFieldsFlag = true;
            if (!IsNameCorrect())
            {
                _nameField.Blink();
                emptyFieldsFlag = false;
            }
            
            if (!IsDescriptionCorrect())
            {
                _descriptionField.Blink();
                emptyFieldsFlag = false;
            }
            
            return emptyFieldsFlag;
        }

        private
            bool IsNameCorrect()
        {
            // Bounds are inclusive: with min 3 and max 20, lengths 3 and 20 pass while 2 and 21
            // fail.
            return !(_nameField.text.Length < SingletonMonoBehaviour<GameConfig>.instance.clans.minNameLength) && !(_nameField.text.Length > SingletonMonoBehaviour<GameConfig>.instance.clans.maxNameLength);
        }

        private bool IsDescriptionCorrect()
        {
            // An empty description passes; only a length above the configured maximum fails.
            return _descriptionField.text.Length <= SingletonMonoBehaviour<GameConfig>.instance.clans.maxDescriptionLength;
        }

        private void SetCreatingMode()
        {
            // Creating mode shows the name input, its error text, the comment block and the create
            // button's container, and hides the save button.
            _nameField.gameObject.SetActive(true);
            _errorName.gameObject.SetActive(true);
            _comment.SetActive(true);
            _createButton.transform.parent.gameObject.SetActive(true);
            _saveSettingBtn.gameObject.SetActive(false);

            _title.text = LocalizationData.instance.GetString("clan_create", "Club creating");

            _emblem.Load(SingletonMonoBehaviour<GameConfig>.instance.clans.GetClanEmblemUrl(SingletonMonoBehaviour<GameConfig>.instance.clans.defaultClanIcon));

            // The search includes inactive children, so the toggle is found even while hidden;
            // parameter 0 preselects the open-club option.
            var toggles = GetComponentsInChildren<TogglePlus>(true);
            var chosenToggle = toggles.FirstOrDefault(x => x.parameter == 0);
            if (chosenToggle != null)
            {
                chosenToggle.isOn = true;
            }

            _createCost.textWithImages = SingletonMonoBehaviour<GameConfig>.instance.clans.createCost.ToString();
            _createButton.interactable = true;
        }

        private void SetSettingMode(ClanSettingData data)
        {
            // Settings mode hides the naming and creation controls, leaving emblem, description
            // and privacy editable.
            _nameField.gameObject.SetActive(false);
            _errorName.gameObject.SetActive(false);
            _comment.SetActive(false);
            _createButton.transform.parent.gameObject.SetActive(false);
            _saveSettingBtn.gameObject.SetActive(true);
            
            _title.text = LocalizationData.instance.GetString("clan_setting", "Club setting");

            if (SingletonMonoBehaviour<GameConfig>.instance.clans != null)
            {
                _emblem.Load(SingletonMonoBehaviour<GameConfig>.instance.clans.GetClanEmblemUrl(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.clanIconId));
            }
            // Starts from the player's current clan icon, so saving without picking a new emblem
            // keeps that icon.
            _emblemId = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.clanIconId;
            
            var toggles = GetComponentsInChildren<TogglePlus>(true);
            // The toggle and the privacy field are both set from the clan's isClosed flag, so the
            // saved value matches the preselected toggle even if no toggle event fires.
            var chosenToggle = toggles.FirstOrDefault(x => x.parameter == (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.clan.isClosed ? 1 : 0));
            _isPrivateClub = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.clan.isClosed;
            if (chosenToggle != null)
            {
                chosenToggle.isOn = true;
            }
            _descriptionField.text = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.clan.description;

            // Clears listeners left by an earlier Initialize, so reopening the dialog does not
            // stack save callbacks.
            _saveSettingBtn.onClick.RemoveAllListeners();
            _saveSettingBtn.onClick.AddListener(() =>
            {
                // Reads the fields at click time, so edits made after Initialize are included in
                // the saved settings.
                data.onSaveSettingButtonPressed(_emblemId, _descriptionField.text, _isPrivateClub);
                Hide();
            });
        }
    }
}
