/*
 * Displays and edits the player's name, birth date and photo, and forwards button presses to the
 * dialog model. OnShow fills a PersonalData from the current profile and wires the name field.
 * Name edits and date picks update that object and the CheckErrorFields flags, as does the model's
 * photo upload. Update enables the start button each frame from those flags. ShowErrors highlights
 * the field that matches one error type, and HideErrors resets all highlights after three seconds.
 * Whether the current network is the mobile device decides the title, the button text and which
 * panels show.
 */
using System.Collections;
using Kiss.Utils;
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using PlayerStatsReadOnly = Kiss.Stats.PlayerStatsReadOnly;
using PlayerStats = Kiss.Stats.PlayerStats;

namespace Kiss.UI.Dialogs
{
	public class PersonalDataDialogView : AnimatedAppearDialogView<PersonalDataDialog>
	{
		[SerializeField] PlayerAvatar _avatar;
		[SerializeField] ImageEx _avatarBorder;
		[SerializeField] InputField _nameInputField;
		[SerializeField] Text _nameTitle;
		[SerializeField] ImageEx _nameUnderline;
		[SerializeField] Text _ageText;
		[SerializeField] Text _ageTitle;
		[SerializeField] ImageEx _ageUnderline;
		[SerializeField] ImageEx _changeLabel;
		[SerializeField] Text _changeLabelTxt;
		[SerializeField] LoadingSpinner _loadingSpinner;
		[SerializeField] Button _startBtn;
		[SerializeField] SpriteRef _avatarBorderStandart;
		[SerializeField] SpriteRef _avatarBorderError;
		[SerializeField] GameObject _authPanel;
		[SerializeField] Text _dialogTitle;
		[SerializeField] GameObject _dialogDescription;
		[SerializeField] Text _startBtnText;
		[SerializeField] GameObject _closeBtn;
		[SerializeField] GameObject _ggBtn;

		/// <summary>
		/// Colours and underline heights that ShowErrors applies to the erroring field and
		/// HideErrors restores.
		/// </summary>
		[SerializeField] Color _normalColor = Color.black;
		[SerializeField] Color _errorColor  = new Color(1f, 0.04f, 0.27f);
		[SerializeField] Color _commentColor  = new Color(0.74f, 0.74f, 0.74f);
		[SerializeField] float _heigthUnderlineNormal = 1f;
		[SerializeField] float _heigthUnderlineError = 2f;

		/// <summary>
		/// OnDatePicked rejects an age below 4 with the cantBaby error.
		/// </summary>
		const int _physicallyMinAge = 4;
		const float _delayHiding = 3f;
		const float _shadowFillMax = 1f;
		const float _shadowFillMin = 0.25f;
		/// <summary>
		/// Used when GameConfig's maxNameLength is 0.
		/// </summary>
		const int _maxNameLengthDefault = 20;

		Button _avatarBorderBtn;
		/// <summary>
		/// Each statistic for entering age, name or photo is sent once per view instance.
		/// </summary>
		bool _logAgeSended;
		bool _logNameSended;
		bool _logPhotoSended;

		/// <summary>
		/// Read by the model's login retry loop, which uses only the first delay entry.
		/// </summary>
		public int connectRetryCount = 5;
		public int[] connectRetryDelay = new[] { 1, 2, 5, 10, 15, 20 };


		PersonalData _personalData = new PersonalData();
		CheckErrorFields _checkErrorFields = new CheckErrorFields();

		public CheckErrorFields checkErrorFields {
			get { return _checkErrorFields;}
		}

		public override void OnShow()
		{
			base.OnShow();
			
			// Rebuilt from the current profile on every show, so earlier unsaved edits are
			// dropped. Birthday and age start unset, and isAgeOk keeps its previous value.
			_personalData = new PersonalData
			{
				name = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.firstName,
				sex = (int) ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.gender
			};
			_nameInputField.text = _personalData.name;
			_avatar.LoadAvatar (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.photo);

			// The start button begins disabled; Update enables it once every flag in
			// _checkErrorFields is true.
			_startBtn.interactable = false;
			_avatarBorder.GetComponent<Button>().interactable = true;
			_changeLabel.gameObject.SetActive(true);
			// Removing the listener before adding it keeps a single listener when the dialog is
			// shown more than once.
			_nameInputField.onEndEdit.RemoveListener(OnNameInputEndEditing);
			_nameInputField.onEndEdit.AddListener(OnNameInputEndEditing);
			SetDialogMode();
		}

		public void OnPlayButtonPressed()	{
			StartCoroutine(_model.SendPersonalData(_personalData));
		}
			
		public void OnUpdatePhotoButtonPressed() {
			if (!_logPhotoSended) {
				Statistic.Send(Statistics.LogKeys.mdEnterData, "photo");
				_logPhotoSended = true;
			}
			_model.GetPhoto ();
		}

		public void OnAgeButtonPressed()	{
			NativePicker.Instance.ShowDatePicker(_ageText.rectTransform.GetScreenRect(), OnDatePicked, OnPickerCancelled);
		}

		public void OnExitButtonPressed() {
			_model.Logout();
		}

		public void OnTermsButtonPressed() {
			SingletonMonoBehaviour<KissUI>.instance.OpenTermsAndConditions();
		}

		public void OnPolicyButtonPressed() {
			SingletonMonoBehaviour<KissUI>.instance.OpenConfidentialityPolicy();
		}

		public void OnVKBtnPressed() {
			_model.vkLogin();
		}

		public void OnOKBtnPressed() {
			_model.okLogin();
		}

		public void OnFBBtnPressed() {
			_model.fbLogin();
		}

		public void OnGGBtnPressed() {
			_model.ggLogin();
		}

		public void ShowPhoto()
		{
			_avatar.LoadAvatar(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.photo);
		}

		public void ShowErrors(SettingsErrorType errorType)
		{
			// Only one error type is shown at a time. The field it belongs to turns red with a
			// thicker underline, and the other fields return to normal. For example, nameLength
			// reddens the name text, title and underline and makes the underline 2 high, while the
			// age fields return to normal.
			SingletonMonoBehaviour<KissUI>.instance.footerInfoMessage.ShowAccordingError(errorType);
			_avatarBorder.sprite = errorType == SettingsErrorType.photoReject || errorType == SettingsErrorType.photoLimit
				? _avatarBorderError : _avatarBorderStandart;
			_nameInputField.textComponent.color = errorType == SettingsErrorType.nameLength ? _errorColor : _normalColor;
			_nameTitle.color = errorType == SettingsErrorType.nameLength ? _errorColor : _commentColor;
			_nameUnderline.color = errorType == SettingsErrorType.nameLength ? _errorColor : _commentColor;
			_nameUnderline.rectTransform.sizeDelta = new Vector2(_nameUnderline.rectTransform.rect.width,
				errorType == SettingsErrorType.nameLength ? _heigthUnderlineError : _heigthUnderlineNormal);
			_ageText.color = errorType == SettingsErrorType.cantBaby ? _errorColor : _normalColor;
			_ageTitle.color = errorType == SettingsErrorType.cantBaby ? _errorColor : _commentColor;
			_ageUnderline.color = errorType == SettingsErrorType.cantBaby ? _errorColor : _commentColor;
			_ageUnderline.rectTransform.sizeDelta = new Vector2(_ageUnderline.rectTransform.rect.width,
				errorType == SettingsErrorType.cantBaby ? _heigthUnderlineError : _heigthUnderlineNormal);

			// Each call starts its own HideErrors, which resets every field after _delayHiding
			// seconds.
			StartCoroutine(HideErrors());
		}

		public void SetLimitPhoto()
		{
			// Once the photo limit is reached, the avatar can no longer be tapped and the change
			// label is hidden.
			_avatarBorder.GetComponent<Button>().interactable = false;
			_changeLabel.gameObject.SetActive(false);
		}

		public void ShowLoader(bool show)
		{
			// While loading, the change label's shadow is fully filled and reads "Loading...".
			// Afterwards it shrinks to a quarter fill and the avatar button is enabled again.
			if (show) {
				_loadingSpinner.ShowImmediate();
				_changeLabel.fillAmount = _shadowFillMax;
				_changeLabelTxt.text = LocalizationData.instance.GetString("loading","Loading") + "...";
				_avatarBorder.GetComponent<Button>().interactable = false;
			}	else {
				_changeLabel.fillAmount = _shadowFillMin;
				_changeLabelTxt.text = LocalizationData.instance.GetString("unity_change","Change");
				_loadingSpinner.Hide();
				_loadingSpinner.gameObject.SetActive(false);
				_avatarBorder.GetComponent<Button>().interactable = true;
			}
		}

		void Update()
		{
			// Polled every frame, so any flag change made by the model or by the input handlers
			// shows on the button without extra calls.
			_startBtn.interactable = _checkErrorFields.IsAllOk();
		}

		IEnumerator HideErrors()
		{
			yield return new WaitForSeconds(_delayHiding);
			_avatarBorder.sprite = _avatarBorderStandart;
			_nameInputField.textComponent.color = _normalColor;
			_nameTitle.color = _commentColor;
			_nameUnderline.color = _commentColor;
			_nameUnderline.rectTransform.sizeDelta = new Vector2(_nameUnderline.rectTransform.rect.width, _heigthUnderlineNormal);
			_ageText.color = _normalColor;
			_ageTitle.color = _commentColor;
			_ageUnderline.color = _commentColor;
			_ageUnderline.rectTransform.sizeDelta = new Vector2(_ageUnderline.rectTransform.rect.width, _heigthUnderlineNormal);
		}

		void OnNameInputEndEditing(string name)
		{
			if (!_logNameSended) {
				Statistic.Send(Statistics.LogKeys.mdEnterData, "name");
				_logNameSended = true;
			}
			// An empty or unchanged entry just restores the stored name.
			if (string.IsNullOrEmpty(name) || _personalData.name == name) {
				_nameInputField.text = _personalData.name;
				return;
			}

			// A config value of 0 falls back to 20. With that limit, a 25-character name shows the
			// nameLength error and reverts the field, while a 20-character name is accepted.
			int maxNameLenght = SingletonMonoBehaviour<Config.GameConfig>.instance.maxNameLength == 0
											 ? _maxNameLengthDefault
											 : SingletonMonoBehaviour<Config.GameConfig>.instance.maxNameLength;
			if (name.Length > maxNameLenght) {
				ShowErrors(SettingsErrorType.nameLength);
				_nameInputField.text = _personalData.name;
			}	else {
				_personalData.name = name;
			}
		}

		void OnDatePicked(long timestamp)
		{
			if (!_logAgeSended) {
				Statistic.Send(Statistics.LogKeys.mdEnterData, "age");
				_logAgeSended = true;
			}
			_personalData.birthday = timestamp;
			var now = System.DateTime.Now;
			// Age is whole years, computed as days divided by 365: a date 3,700 days ago gives 10.
			// The cast truncates TotalDays before the integer division.
			var date = NativePicker.ConvertToDateTime(timestamp);
			var difference = now - date;
			var age = (int)difference.TotalDays / 365;
			_personalData.age = age;
			_ageText.text = _personalData.age.ToString();

			// A zero timestamp or an age under 4 marks the age invalid, which keeps the start
			// button disabled through Update.
			if (_personalData.age < _physicallyMinAge || _personalData.birthday == 0) {
				ShowErrors(SettingsErrorType.cantBaby);
				_checkErrorFields.isAgeOk = false;
			}
			else {
				_checkErrorFields.isAgeOk = true;
			}
		}

		void OnPickerCancelled(){}

		/// <summary>
		/// On the mobile device the dialog reads as sign-up: it shows registration texts and the
		/// social login panel and hides the description and close button. Otherwise it does the
		/// reverse and uses play texts.
		/// </summary>
		void SetDialogMode()
		{
			var isMobileDevice = SocialNetwork.instance.currentSocnet == SocnetType.MobileDevice;

			_dialogTitle.text = isMobileDevice
				? LocalizationData.instance.GetString("unity_autoreg_do_registration","Sign up")
				: LocalizationData.instance.GetString("unity_personal_data_title", "There are very few left :)");
			_startBtnText.text = isMobileDevice
				? LocalizationData.instance.GetString("unity_autoreg_registration","Registration")
				: LocalizationData.instance.GetString("play", "Play");
			_dialogDescription.SetActive(!isMobileDevice);
			_authPanel.SetActive(isMobileDevice);
			_closeBtn.SetActive(!isMobileDevice);
		}
	}
}
