/*
 * Binds the settings screen's widgets to a working ProfileSettingsData copy and saves after each
 * single change. Every handler updates one field of the copy and then calls TrySaveCurrentData.
 * That validates the whole copy and either hands it to the view model's SendMeSave or rebuilds the
 * copy from the profile and shows the error. The view model reports save outcomes back through
 * ShowResult and ResetData, and the warning icons are cleared when the footer message hides.
 * OnShow must run before any handler, because it creates the copy the handlers write into. In
 * tutorial mode some elements are hidden, and edits also send tutorial statistics.
 */
using System;
using Mellemex.Utils;
using System.Collections.Generic;
using Mellemex.Socnet;

using UnityEngine;
using UnityEngine.UI;

using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Kiss.Config;


namespace Kiss.UI.PlayerProfileSettings
{
    public class ProfileSettingsScreenView : AScreenView<ProfileSettingsScreen>
    {
        [SerializeField] private Text _versionText;
        [SerializeField] private InputField _nameInputField;
        [SerializeField] private Dropdown _genderDropdown;
        [SerializeField] private Text _ageText;
        [SerializeField] private Text _ageButtonTitleText;
        [SerializeField] private Toggle _hideAgeSwitch;
        [SerializeField] private Toggle _hideCitySwitch;
        [SerializeField] private Toggle _soundSwitch;
        [SerializeField] private Toggle _guestNotificationSwitch;
        [SerializeField] private Toggle _leaguesNotificationsSwitch;
        [SerializeField] private TutorialPanel _tutorial;
        /// <summary>
        /// Objects hidden while the tutorial runs. OnShow turns them back on.
        /// </summary>
        [SerializeField] private List<GameObject> _tutorialDisableElements;
        [SerializeField] private GameObject _warningIconName;
        [SerializeField] private GameObject _warningIconAge;
        [SerializeField] private ImageEx _warningLineName;
        [SerializeField] private ImageEx _warningLineAge;
        [SerializeField] private Color _errorSeparatorColor;
        [SerializeField] private Color _normalSeparatorColor;
        [SerializeField] private GameObject _logoutPanel;
        [SerializeField] private GameObject _authPanel;

        /// <summary>
        /// The profile captured in OnShow. ResetData rebuilds the working copy from this reference.
        /// </summary>
        private ProfileReadOnly _playerProfile;
        /// <summary>
        /// The working copy every handler edits and TrySaveCurrentData sends as a whole.
        /// </summary>
        private ProfileSettingsData _settings;

        /// <summary>
        /// Names longer than this fail validation with nameLength.
        /// </summary>
        private const int _maxLengthName = 20;

        /// <summary>
        /// Separator line heights used by SetError: the taller one marks a field in error.
        /// </summary>
        private const float _heigthSeparatorError = 3f;
        private const float _heigthSeparatorSuccess = 1f;

        /// <summary>
        /// The lowest age a profile below adult age may set. Anything under it is rejected as
        /// cantOlder.
        /// </summary>
        private const int _physicallyMinAge = 4;

        public void ShowTutorial()
        {
            _tutorialDisableElements.ForEach(x => x.SetActive(false));    

            // The save callback navigates back, hides the tutorial and records the click. It does
            // not save anything itself, because edits are already saved as they happen.
            _tutorial.Setup(0, LocalizationData.instance.GetString("settings", "Setting"), LocalizationData.instance.GetString("save_tutorial_settings", "Confirm your info"), LocalizationData.instance.GetString("save", "Save"), 
                () => 
                { 
                    _viewModel.ShowPreviousScreen();
                    _tutorial.Hide(); 
                    Statistic.SendTutorial("profile_edit_save_button_clicked");
                });
        }
        
        /// <summary>
        /// Shows the footer message for the error type and updates the field warnings to match.
        /// SettingsErrorType.none clears both warnings.
        /// </summary>
        public void ShowResult(SettingsErrorType errorType)
        {
            KissUI.instance.footerInfoMessage.ShowAccordingError(errorType);
            CheckErrorIcons(errorType);
        }

        public void OnBackButtonPressed()
        {
            _viewModel.ShowPreviousScreen();
            Statistic.SendTutorial("profile_edit_back_button_clicked");
        }

        /// <summary>
        /// An unchanged value returns early so no save request is sent. The footer is hidden first
        /// so a previous message does not stay next to a new result.
        /// </summary>
        public void OnNameInputEndEditing(string value)
        {
            if (_settings.firstName == value)
            {
                return;
            }
            
            _settings.firstName = value;
            KissUI.instance.footerInfoMessage.Hide();
            TrySaveCurrentData();

            if (_tutorial.isVisible)
            {
                Statistic.SendTutorial("profile_edit_name_changed");
                // An empty name has already failed validation in TrySaveCurrentData and been
                // reset, and this only records that event for the tutorial.
                if (string.IsNullOrEmpty(value))
                {
                    Statistic.SendTutorial("profile_edit_empty_name_error");
                }
            }
        }

        /// <summary>
        /// Throws away all unsaved edits. isSoundOff is re-read from PlayerPrefs because the
        /// constructor does not copy it, and Setup then rewrites every widget from the new copy.
        /// </summary>
        public void ResetData()
        {
            _settings = new ProfileSettingsData(_playerProfile);
            _settings.isSoundOff = _viewModel.isSoundOff;
            Setup();
        }

        public void OnAgeButtonPressed()
        {
            // The date picker is anchored at the on-screen rect of the age text, worked out by
            // GetScreenRect.
            NativePicker.Instance.ShowDatePicker(GetScreenRect(_ageText.gameObject), OnDatePicked, OnPickerCancelled);
        }

        public void OnHideAgeSwitchValueChanged(bool value)
        {
            _settings.isAgeHidden = value;
            TrySaveCurrentData();
        }

        public void OnHideCitySwitchValueChanged(bool value)
        {
            _settings.isCityHidden = value;
            TrySaveCurrentData();
        }

        public void OnSoundSwitchValueChanged(bool value)
        {
            _settings.isSoundOff = value;
            TrySaveCurrentData();
        }

        public void OnGuestSwitchValueChanged(bool value)
        {
            // Index 0 of pushSettings drives the guest switch. The change is ignored when the list
            // is missing or empty.
            if (_settings.pushSettings != null && _settings.pushSettings.Count > 0)
            {
                _settings.pushSettings[0].value = value;
                TrySaveCurrentData();
            }
        }

        public void OnLeaguesSwitchValueChanged(bool value)
        {
            // Index 1 drives the leagues switch, so the list needs at least two entries.
            if (_settings.pushSettings != null && _settings.pushSettings.Count > 1)
            {
                _settings.pushSettings[1].value = value;
                TrySaveCurrentData();
            }
        }

        public void OnGenderDropdownValueChanged(int value)
        {
            // Dropdown index 0 maps to Male and 1 to Female, matching the option order built in
            // SetupGenderDropdown.
            _settings.gender = GenderFromInt(value);
            TrySaveCurrentData();

            if (_tutorial.isVisible)
            {
                Statistic.SendTutorial("profile_edit_sex_changed");
            }
        }

        public void OnLogoutButtonPressed()
        {
            _viewModel.Logout();
        }

        public void OnFeedbackButtonPressed()
        {
            _viewModel.OpenFeedback();
        }

        public void OnAuthenticateButtonPressed()
        {
            _viewModel.LinkSocialAccount();
        }

        private void CheckErrorIcons(SettingsErrorType errorType)
        {
            // Each call sets both warnings, so any error type that does not match a field clears
            // that field's warning.
            SetError(_warningIconName, _warningLineName, errorType == SettingsErrorType.nameLength || errorType == SettingsErrorType.nameOther);
            SetError(_warningIconAge, _warningLineAge, errorType == SettingsErrorType.cantOlder || errorType == SettingsErrorType.cantYounger);
        }

        private void SetError(GameObject icon, Graphic line, bool isError)
        {
            // Error state uses height 3 and the error color. Normal state uses height 1 and the
            // normal color.
            float newHeigth = isError ? _heigthSeparatorError : _heigthSeparatorSuccess;
            Color newColor = isError ? _errorSeparatorColor : _normalSeparatorColor;
            
            icon.SetActive(isError);
            // Keeps the line's current width and changes only its height.
            line.rectTransform.sizeDelta = new Vector2(line.rectTransform.rect.width, newHeigth);
            line.color = newColor;
        }

        protected override void OnShow()
        {
            // A fresh copy is built on every show, so edits rejected or left unsent during an
            // earlier visit never carry over.
            _playerProfile = PlayerStats.readOnly.profile;
            _settings = new ProfileSettingsData(_playerProfile);
            _settings.isSoundOff = _viewModel.isSoundOff;
            Setup();

            _tutorialDisableElements.ForEach(x => x.SetActive(true));    

            // The user id is appended only when a profile exists, for example "ver: 1.2 user: 42".
            _versionText.text = "ver: " + Application.version + (_playerProfile != null ? " user: " + _playerProfile.userId : string.Empty);

            // Subscribed here and unsubscribed in OnHide, so each show and hide pair leaves a
            // single handler.
            KissUI.instance.footerInfoMessage.onFooterHide += OnFooterHide;

            // Exactly one of the two panels is active: the auth panel for the MobileDevice socnet,
            // and the logout panel for any other.
            _logoutPanel.SetActive(SocialNetwork.instance.currentSocnet != SocnetType.MobileDevice);
            _authPanel.SetActive(SocialNetwork.instance.currentSocnet == SocnetType.MobileDevice);
        }

        protected override void OnHide()
        {
            KissUI.instance.footerInfoMessage.Hide();
            KissUI.instance.footerInfoMessage.onFooterHide -= OnFooterHide;
            base.OnHide();
        }

        private void OnFooterHide()
        {
             CheckErrorIcons(SettingsErrorType.none);
        }

        #region Setup

        /// <summary>
        /// Each widget gets its value and then has its listener removed before it is added again,
        /// so repeated Setup calls from ResetData never stack duplicate handlers.
        /// </summary>
        private void Setup()
        {
            _nameInputField.text = _settings.firstName;
            _nameInputField.onEndEdit.RemoveListener(OnNameInputEndEditing);
            _nameInputField.onEndEdit.AddListener(OnNameInputEndEditing);

            SetupGenderDropdown();

            // Shows the stored age as a number. The picker later replaces this text through
            // OnDatePicked.
            _ageButtonTitleText.text = _settings.age.ToString();

            _hideAgeSwitch.isOn = _settings.isAgeHidden;
            _hideAgeSwitch.onValueChanged.RemoveListener(OnHideAgeSwitchValueChanged);
            _hideAgeSwitch.onValueChanged.AddListener(OnHideAgeSwitchValueChanged);

            _hideCitySwitch.isOn = _settings.isCityHidden;
            _hideCitySwitch.onValueChanged.RemoveListener(OnHideCitySwitchValueChanged);
            _hideCitySwitch.onValueChanged.AddListener(OnHideCitySwitchValueChanged);

            _soundSwitch.isOn = _settings.isSoundOff;
            _soundSwitch.onValueChanged.RemoveListener(OnSoundSwitchValueChanged);
            _soundSwitch.onValueChanged.AddListener(OnSoundSwitchValueChanged);

            SetupPushSettings();
        }

        private void SetupGenderDropdown()
        {
            var options = new List<Dropdown.OptionData>();
            options.Add(new Dropdown.OptionData(LocalizationData.instance.GetString("gender_male", "Male")));
            options.Add(new Dropdown.OptionData(LocalizationData.instance.GetString("gender_female", "Female")));

            _genderDropdown.options = options;
            // Any gender other than Male, including Unknown, selects index 1.
            _genderDropdown.value = _settings.gender == Gender.Male ? 0 : 1;
            _genderDropdown.onValueChanged.RemoveListener(OnGenderDropdownValueChanged);
            _genderDropdown.onValueChanged.AddListener(OnGenderDropdownValueChanged);
        }

        private void SetupPushSettings()
        {
            // The switches are left untouched when the list is missing. The leagues switch is
            // bound only when a second entry exists.
            if (_settings.pushSettings != null && _settings.pushSettings.Count > 0)
            {
                _guestNotificationSwitch.isOn = _settings.pushSettings[0].value;
                _guestNotificationSwitch.onValueChanged.RemoveListener(OnGuestSwitchValueChanged);
                _guestNotificationSwitch.onValueChanged.AddListener(OnGuestSwitchValueChanged);

                if (_settings.pushSettings.Count > 1)
                {
                    _leaguesNotificationsSwitch.isOn = _settings.pushSettings[1].value;
                    _leaguesNotificationsSwitch.onValueChanged.RemoveListener(OnLeaguesSwitchValueChanged);
                    _leaguesNotificationsSwitch.onValueChanged.AddListener(OnLeaguesSwitchValueChanged);
                }
            }
        }

        #endregion

        /// <summary>
        /// Valid data is sent as a whole. Invalid data resets every field, not just the bad one,
        /// and then shows why.
        /// </summary>
        private void TrySaveCurrentData()
        {
            SettingsErrorType errorType = ValidateField();

            if (errorType == SettingsErrorType.none)
            {
                _viewModel.SendMeSave(_settings);
            }
            else
            {
                ResetData();
                ShowResult(errorType);
            }
        }

        /// <summary>
        /// Checks the name first and then age, and returns the first failure. The age rules compare
        /// against the stored profile age in PlayerStats. Taking 18 as an example adult age: a
        /// stored age of 20 changed to 16 gives cantYounger, a stored age of 15 changed to 18 gives
        /// cantOlder, and a stored age of 15 changed to 3 also gives cantOlder because 3 is under
        /// _physicallyMinAge.
        /// </summary>
        private SettingsErrorType ValidateField()
        {
            // Rejects null, empty and whitespace-only names with nameOther.
            if (string.IsNullOrEmpty(_settings.firstName) || _settings.firstName.IsNullOrWhiteSpace())
            {
                return SettingsErrorType.nameOther;
            }
    
            if (_settings.firstName.Length > _maxLengthName)
            {
                return SettingsErrorType.nameLength;
            }
    
            if (PlayerStats.readOnly.profile.age >= GameConfig.instance.adultAge && _settings.age < GameConfig.instance.adultAge)
            {
                return SettingsErrorType.cantYounger;
            }
            if (PlayerStats.readOnly.profile.age < GameConfig.instance.adultAge && (_settings.age >= GameConfig.instance.adultAge || _settings.age < _physicallyMinAge))
            {
                return SettingsErrorType.cantOlder;
            }
    
            return SettingsErrorType.none;
        }

        private void OnDatePicked(long timestamp)
        {
            // The raw picker timestamp is stored, and the age is derived from it below.
            _settings.birthday = timestamp;

            DateTime currentTime = DateTime.Now;
            DateTime birthday = NativePicker.ConvertToDateTime(timestamp);

            TimeSpan timeSpan = currentTime - birthday;

            // The cast applies to TotalDays before the division, so whole days are divided by 365
            // with truncation. For example, 6574 days gives 18.
            int age = (int) timeSpan.TotalDays / 365;
            _settings.age = age;

            _ageButtonTitleText.text = _settings.age.ToString();
            TrySaveCurrentData();

            // The tutorial statistic is sent after the save attempt, whether or not validation
            // passed.
            if (_tutorial.isVisible)
            {
                Statistic.SendTutorial("profile_edit_age_changed");
            }
        }

        /// <summary>
        /// Cancelling the picker leaves the settings and the displayed age unchanged.
        /// </summary>
        private void OnPickerCancelled()
        {

        }

        [ContextMenu("Try Change Age")]
        private void TryChangeAge()
        {
            long[] birthdays = { 631152000, // 01/01/1990
                                    0, // 01/01/1970
                                    694224000, // 01/01/1992
                                    788918400, // 01/01/1995
                                    852076800 }; // 01/01/1997

            // Editor-only helper that runs a preset timestamp through OnDatePicked, as if it had
            // been picked on the device.
            OnDatePicked(birthdays[UnityEngine.Random.Range(0, birthdays.Length - 1)]);
        }

        /// <summary>
        /// Unknown is returned for any index other than 0 or 1.
        /// </summary>
        private Gender GenderFromInt(int value)
        {
            switch (value)
            {
                case 0: return Gender.Male;
                case 1: return Gender.Female;
                default: return Gender.Unknown;
            }
        }

        /// <summary>
        /// Treats the RectTransform's world position as screen pixels, flips y so the origin is at
        /// the top, and shifts by the pivot to reach the top-left corner. For example, with size
        /// 200x100, pivot (0.5, 0.5), position (300, 500) and a screen height of 1000, the result
        /// is x 200, y 450.
        /// </summary>
        private Rect GetScreenRect(GameObject gameObject)
        {
            RectTransform rt = gameObject.GetComponent<RectTransform>();

            // The rect size is multiplied by lossyScale so parent scaling is reflected in the
            // on-screen size.
            Vector2 size = Vector2.Scale(rt.rect.size, rt.lossyScale);

            Rect screenRect = new Rect(rt.position.x,
                                        Screen.height - rt.position.y,
                                        size.x,
                                        size.y);

            screenRect.x -= (rt.pivot.x * size.x);
            screenRect.y -= ((1.0f - rt.pivot.y) * size.y);

            return screenRect;
        }

    }
}
