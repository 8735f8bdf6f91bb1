/*
 * Runs the personal-data dialog, where the player saves profile edits, uploads a gallery photo and
 * can link a mobile-device account to a social network. The view calls the public methods. Each
 * network step is a coroutine that sends a backend request through _game.backendConnection. On
 * success it re-reads the player with MeGetRequest, loads the result into _game.playerStats and
 * refreshes the room profile. Tutorial callbacks passed to OnShow are kept in fields and fired
 * when data is saved or the player logs out. Linking logs the social network out and back in and
 * retries failed logins, then asks the backend to merge accounts or falls back to mobile-device
 * login.
 */
using System;
using System.Collections;
using Kiss.Network;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	[DialogResource("PersonalDataDlg", typeof(PersonalDataDialogView))]
	public class PersonalDataDialog : ADialogWithStatistics<PersonalDataDialogView>
	{
		/// <summary>
		/// Target length in pixels of the photo's shorter side after resizing in GetPhoto.
		/// </summary>
		const float _allowPhotoSize = 1000;

		/// <summary>
		/// Callbacks taken from ShowParameters: _tutorialContinue fires after a successful save and
		/// _tutorialBreak fires on Logout. Both stay null when OnShow gets no ShowParameters.
		/// </summary>
		Action _tutorialContinue;
		Action _tutorialBreak;


		public override bool queued {
			get { return false; }
		}

		public override bool canClose {
			get { return false; }
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			// The back button is routed to Logout, so leaving the dialog that way signs the player
			// out.
			SingletonMonoBehaviour<KissUI>.instance.SetBackButtonHandler(Logout);

			if (parameter is ShowParameters) {
				var p = parameter as ShowParameters;
				_tutorialContinue = p.tutorialContinue;
				_tutorialBreak = p.tutorialBreak;
			}

			yield return base.OnShow(state, parameter);
		}

		#region VIEW methods
		/// <summary>
		/// Each login button sends a click statistic tagged with its network's short code, then
		/// starts the same linking flow.
		/// </summary>
		public void vkLogin() {
			Statistic.Send(LogKeys.mdAuthLoginClick, "vk");
			LinkSocialNetwork(SocnetType.VKontakte);
		}

		public void okLogin() {
			Statistic.Send(LogKeys.mdAuthLoginClick, "ok");
			LinkSocialNetwork(SocnetType.Odnoklassninki);
		}

		public void fbLogin() {
			Statistic.Send(LogKeys.mdAuthLoginClick, "fb");
			LinkSocialNetwork(SocnetType.Facebook);
		}

		public void ggLogin() {
			Statistic.Send(LogKeys.mdAuthLoginClick, "gg");
			LinkSocialNetwork(SocnetType.Google);
		}

		public void GetPhoto()
		{
			//1. Альбом для Android должен быть разрешен с помощью метода RequestPermission
			if (NativeGallery.CheckPermission() == NativeGallery.Permission.Denied)
			{
				Debug.Log("You must get permission to photo album!");
				// When access is denied, the petition dialog is shown and permission is requested,
				// and the gallery call below still runs in this same call.
				SingletonMonoBehaviour<KissUI>.instance.ShowGalleryPetitionDialog();
				NativeGallery.RequestPermission();
			}

			//2. Позволяет получить путь к фото и получить данные
			NativeGallery.GetImageFromGallery(path =>
			{
				//2.1 Если пользователь ничего не выбрал, то данных не будет и функция просто завершается
				if (String.IsNullOrEmpty(path))
					return;

				Texture2D photo = NativeGallery.LoadImageAtPath(path, -1, false, true, false);

				//4. Меняем размер фотографии с сохранением соотношения сторон
				float ratio = (float)photo.width / (float)photo.height;
				// Scales the photo so its shorter side becomes 1000 and the other side keeps the
				// aspect ratio. A 500x1000 portrait has ratio 0.5 and becomes 1000x2000. A
				// 1600x900 landscape has ratio about 1.78 and becomes 1777x1000 after truncation.
				int width;
				int height;
				if (ratio <= 1)	{ //для вертикального фото
					width = (int)_allowPhotoSize;
					height = (int)(_allowPhotoSize / ratio);
				}
				else {	// для горизонтального фото
					width = (int)(_allowPhotoSize * ratio);
					height = (int)_allowPhotoSize;
				}
				TextureScale.Bilinear(photo, width, height);
				
				//5. Запускаем процесс отправки фото
				var data = photo.EncodeToJPG();
				CoroutinesHost.StartCoroutine(SendPhoto(data));
			});
		}

		/// <summary>
		/// Called from the view's play button with its collected PersonalData. A failed profile
		/// update only logs and leaves the dialog open. A failed re-read of the player shows the
		/// generic error instead of hiding the dialog.
		/// </summary>
		public IEnumerator SendPersonalData(PersonalData data)
		{
			//Если нет соц.сети отправляем только данные (подключение не обязательно)
			if (SocialNetwork.instance.currentSocnet == SocnetType.MobileDevice) {
				Statistic.Send(LogKeys.mdRegisterClick);
			}
			var state = new ProgressWithResultState<ProfileUpdateResponse>();
			yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync(state, new ProfileUpdateRequest(data)));
			if (state.isFailed) {
				Debug.Log("Send personal data error!");
				yield break;
			}

			var requestParams = new MeGetRequest();
			var requestState = new ProgressWithResultState<JObject>();
			yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync(requestState, requestParams));
			if (requestState.isSuccess) {
				// Reloading stats from the server response brings playerStats and the room's user
				// profile in line with what was just saved, before the tutorial continues and the
				// dialog hides.
				_game.playerStats.Load(requestState.result);
				_game.roomState.UpdateUserProfile();

				Statistic.Send (LogKeys.googleOtherDataSelected);

				if( _tutorialContinue != null )
					_tutorialContinue();

				_view.Hide();
			}	else {
				_view.ShowErrors(SettingsErrorType.other);
			}
		}

		/// <summary>
		/// Fires the tutorial break callback first. It then runs gameInitializer.Logout with
		/// SocnetType.Disconnected behind the loading screen and hides the dialog.
		/// </summary>
		public void Logout() {
			if (_tutorialBreak != null)
				_tutorialBreak();
			var functionalTask = new FunctionalTaskWithParameter<SocnetType>(_game.gameInitializer.Logout, SocnetType.Disconnected);
			SingletonMonoBehaviour<LoadingScreen>.instance.Show(functionalTask, true, false);
			_view.Hide();
		}
		#endregion

		#region private methods
		IEnumerator SendPhoto(byte[] photoData)
		{
			// isPhotoOk is false during the upload, so the view's Update keeps the start button
			// disabled. It is set back to true once the request returns, whatever the outcome.
			_view.checkErrorFields.isPhotoOk = false;
			_view.ShowLoader(true);

			var state = new ProgressWithResultState<PhotoUpdateResponse>();
			yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync(state, new PhotoUpdateRequest() { photo = photoData }));
			_view.checkErrorFields.isPhotoOk = true;
			_view.ShowLoader(false);
			if (!state.isFailed) {
				// A request that does not fail can still carry an error string. "rejected" and
				// "limit" get their own messages, and "limit" also locks the avatar button. Any
				// other text is shown as the generic error.
				if (!String.IsNullOrEmpty(state.result.error)) {
					SettingsErrorType errorType;
					switch (state.result.error) {
						case "rejected": errorType = SettingsErrorType.photoReject; break;
						case "limit":    errorType = SettingsErrorType.photoLimit; _view.SetLimitPhoto(); break;
						default:       	 errorType = SettingsErrorType.other; break;
					}
					_view.ShowErrors(errorType);
					yield break;
				}
				_view.ShowErrors(SettingsErrorType.photoSuccess);
			}	else {
				_view.ShowErrors(SettingsErrorType.other);
				yield break;
			}
			// After a successful upload the player is re-read, so the avatar shown comes from the
			// refreshed profile.
			var requestParams = new MeGetRequest();
			var requestState = new ProgressWithResultState<JObject>();
			yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync(requestState, requestParams));
			if (requestState.isSuccess) {
				_game.playerStats.Load(requestState.result);
				_game.roomState.UpdateUserProfile();
				_view.ShowPhoto();
			}	else {
				_view.ShowErrors(SettingsErrorType.other);
			}
		}

		/// <summary>
		/// Runs the link flow as a FunctionalTask so that it gets its own ProgressState. This
		/// method returns as soon as the task is started.
		/// </summary>
		void LinkSocialNetwork(SocnetType type)
		{
			var functionalTask = new FunctionalTask(state => ConnectSocialNetworkAsync(type, state));
			functionalTask.Start();
		}

		IEnumerator ConnectSocialNetworkAsync(SocnetType type, ProgressState state)
		{
			var loginState = state.SeparateSubProgress(1f);
			Debug.Log("Choosing network: " + type);
			yield return SocialNetwork.instance.LogoutAsync(loginState);
			yield return SocialNetwork.instance.LoginAsync(type, loginState);
			// A result that is neither success nor cancel counts as a login failure. Up to
			// _view.connectRetryCount new attempts follow, each after connectRetryDelay[0]
			// seconds; with the defaults that is five attempts one second apart. The first success
			// goes on to RequestLink. If every attempt fails, or the user cancels, the
			// mobile-device login is restored.
			if (!loginState.isSuccess && !loginState.isCanceled)
			{
				for (int i = 0; i < _view.connectRetryCount; i++)
				{
					Debug.LogError("Failed to login social network, retrying...");
					yield return new WaitForSeconds(_view.connectRetryDelay[0]);

					// Each retry uses a fresh ProgressState, so the state of the previous attempt
					// does not carry over.
					loginState = new ProgressState();
					yield return state.SafeContinue(SocialNetwork.instance.LoginAsync(type, loginState));

					if(loginState.isSuccess)
					{
						yield return state.SafeContinue(RequestLink(state, type));
						yield break;
					}
				}

				Debug.LogError("Failed to connect social network! " + loginState.error);
				yield return state.SafeContinue(RestoreMD(loginState));
			}
			else if (loginState.isCanceled) 
			{
				Debug.LogError("Cancel connecting social network! " + loginState.error);
				yield return state.SafeContinue(RestoreMD(loginState));
			}
			else
			{
				yield return state.SafeContinue(RequestLink(state, type));
			}
		}

		IEnumerator RequestLink(ProgressState state, SocnetType type)
		{
			yield return new WaitForSeconds(0.1f);//нужно для вызова диалога активности
			var requestState = state.SubProgressWithResult<AccountMergeResponse>(1f);
			var parameters = new AccountMergeRequest(SocialNetwork.instance.meUser.socialId, SocialNetwork.instance.meUser.tokenId, 
				SocialNetwork.instance.currentPlatformId, "");
			yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync(requestState, parameters));
			// The merge result is matched against AccountMergeState names. On error the coroutine
			// stops before Complete and Hide, so the dialog stays open. On conflict the
			// mobile-device login is restored and the merge-denied dialog is shown. Otherwise the
			// link is recorded in PlayerPrefs and gameInitializer.Logout runs with the new network
			// type.
			if (requestState.isFailed || requestState.result.result == AccountMergeState.error.ToString()) {
				yield break;
			} else if (requestState.result.result == AccountMergeState.conflict.ToString()) {
				yield return state.SafeContinue(RestoreMD(state));
				SingletonMonoBehaviour<KissUI>.instance.ShowMergeDeniedDialog ();
			} else {
				PlayerPrefs.SetInt(PlayerPrefsKeys.mobileDeviceLinked, 1);
				var functionalTask = new FunctionalTaskWithParameter<SocnetType>(_game.gameInitializer.Logout, type);
				SingletonMonoBehaviour<LoadingScreen>.instance.Show(functionalTask, true, false);
			}
			state.Complete();
			_view.Hide ();
		}

		/// <summary>
		/// Logs out of the current network and logs back in as the mobile device, then hides the
		/// dialog. The login result is not checked.
		/// </summary>
		IEnumerator RestoreMD(ProgressState state) {
			var loginState = state.SeparateSubProgress(1f);
			Debug.Log("Restore MD starting...");
			yield return SocialNetwork.instance.LogoutAsync(loginState);
			yield return SocialNetwork.instance.LoginAsync(SocnetType.MobileDevice, loginState);
			Debug.Log ("Restore MD complete...");
			_view.Hide ();
		}
		#endregion

		/// <summary>
		/// Passed as OnShow's parameter to supply the tutorial callbacks.
		/// </summary>
		public class ShowParameters
		{
			public Action tutorialContinue;
			public Action tutorialBreak;
		}
	}

	/// <summary>
	/// Validation flags the view polls every frame to enable the start button. isAgeOk starts
	/// false, so the button stays disabled until a valid birth date is picked; the other flags
	/// start true.
	/// </summary>
	public class CheckErrorFields
	{
		public bool isAgeOk;
		public bool isPhotoOk = true;
		public bool isNameOk = true;
		public bool isSexOk = true;

		public bool IsAllOk()
		{
			return isPhotoOk && isNameOk && isAgeOk && isSexOk;
		}
	}
}
