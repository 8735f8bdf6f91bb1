/*
 * Acts as the view model behind the profile settings screen, turning the view's button presses
 * into navigation, logout, account linking and save requests. The view calls SendMeSave with its
 * edited ProfileSettingsData, and a coroutine sends a MeSaveRequest through the backend
 * connection. It then reports back to the view: on success it applies the settings to the local
 * profile and mute setting, and on failure or rejection it makes the view reset its edits. While
 * the screen is shown with a parameter, the view is registered with the tutorial room controller,
 * and hiding the screen always clears that registration.
 */
using System.Collections;
using UnityEngine;

using Mellemex.Utils;
using Mellemex.Socnet;
using Kiss.UI.Dialogs;
using Kiss.UI.Support;
using Kiss.Network;
using Kiss.Statistics;

namespace Kiss.UI.PlayerProfileSettings
{
    [ScreenResource("ProfileSettingsScreen", typeof(ProfileSettingsScreenView))]
    public class ProfileSettingsScreen : AScreenViewModel<ProfileSettingsScreenView>
    {
        public override bool destroyingOnHide { get { return true; } }

        public override bool canGoBack { get { return true; } }

        /// <summary>
        /// Re-read from PlayerPrefs on every access rather than cached.
        /// </summary>
        public bool isSoundOff { get { return CheckIfSoundOff(); } }

        public override IEnumerator OnShowing(ProgressState state, object parameter = null)
        {
            // Any non-null parameter counts as a request to register the view with the tutorial
            // room controller.
            if (parameter != null)
            {
                _game.tutorialRoomController.SetSettingsView(_view);
            }

            yield break;
        }

        public override IEnumerator OnHiding(ProgressState state)
        {
            _game.tutorialRoomController.SetSettingsView(null);
            yield break;
        }

        public void ShowPreviousScreen()
        {
            FunctionalTask task = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
            // The second argument is true only when the previous screen is not cached one step
            // back.
            LoadingScreen.instance.Show(task, !UIManager.instance.IsPreviousScreenCached(1));
        }

        public void SendMeSave(ProfileSettingsData settings)
        {
            CoroutinesHost.StartCoroutine(SendMeSaveRequest(settings));
        }

        public void Logout()
        {
            Statistic.Send(LogKeys.profileSettingsExitClick);

            // Runs the game initializer's logout with SocnetType.Disconnected as its argument,
            // behind the loading screen.
            FunctionalTaskWithParameter<SocnetType> task = new FunctionalTaskWithParameter<SocnetType>(_game.gameInitializer.Logout, SocnetType.Disconnected);
            LoadingScreen.instance.Show(task);
        }

        public void LinkSocialAccount()
        {
            Statistic.Send(LogKeys.mdAuthOpen, string.Empty, "settings");
            KissUI.instance.ShowDialogImmediately<LinkSocnetDialog>();
        }

        public void OpenFeedback()
        {
            FunctionalTask task = new FunctionalTask(UIManager.instance.ShowScreenAsync<FeedbackScreen>);
            LoadingScreen.instance.Show(task);
        }

        private IEnumerator SendMeSaveRequest(ProfileSettingsData settings)
        {
            ProgressWithResultState<MeSaveResponse> responseState = new ProgressWithResultState<MeSaveResponse>();
            MeSaveRequest request = new MeSaveRequest(settings);

            // Waits for the request. Afterwards responseState either reports isFailed or carries
            // the parsed MeSaveResponse in result.
            yield return responseState.SafeContinue(_game.backendConnection.SendServerRequestAsync<MeSaveRequest, MeSaveResponse>(responseState, request));

            // On a failed request, ResetData makes the view rebuild its settings from the profile,
            // which drops the unsent edits, and then shows a generic error.
            if (responseState.isFailed)
            {
                Debug.Log("MeSave request failed!");
                _view.ResetData();
                _view.ShowResult(SettingsErrorType.other);
                yield break;
            }

            // The local profile and the mute setting change only when the server's result flag is
            // true, so local state follows what the backend accepted.
            if (responseState.result.result)
            {
                _game.playerStats.profile.UpdateWithSettings(settings);
                SaveIsSoundOffSettings(settings.isSoundOff);
                _view.ShowResult(SettingsErrorType.none);
                
            }
            else
            {
                // A rejection is handled the same way as a failed request.
                _view.ResetData();
                _view.ShowResult(SettingsErrorType.other);
            }
        }

        private void SaveIsSoundOffSettings(bool sound)
        {
            _game.playerStats.UpdateMuteSoundsSetting(sound);
        }

        /// <summary>
        /// A missing key counts as sound on. A stored value counts as sound off only when it equals
        /// 1, so any other stored int also reads as on.
        /// </summary>
        private bool CheckIfSoundOff()
        {
            if (PlayerPrefs.HasKey(PlayerPrefsKeys.isSoundOff))
            {
                int i = PlayerPrefs.GetInt(PlayerPrefsKeys.isSoundOff);
                return i == 1;
            }
            else
            {
                return false;
            }
        }
    } 
}
