/*
 * Links the current player to a social network account when a network button is pressed. Each
 * login method logs a statistic and starts a task that logs out, logs in to the chosen network and
 * retries failed logins. On success it sends an account merge request to the backend. A cancelled
 * login or spent retries fall back to RestoreMD, and the view is hidden at the end of every
 * successful or restored path.
 */
using Kiss.Network;
using Kiss.Statistics;
using Mellemex.Socnet;
using Mellemex.Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [DialogResource("LinkSocnetDlg", typeof(LinkSocnetDialogView))]
    public class LinkSocnetDialog : ADialogWithStatistics<LinkSocnetDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            // Registers Close as the back button handler while this dialog is shown, so the back
            // button also sends the close statistic.
            SingletonMonoBehaviour<KissUI>.instance.SetBackButtonHandler(Close);

            return base.OnShow(state, parameter);
        }
        
        public void Close()
        {
            Statistic.Send(LogKeys.mdAuthClose);
            _view.Hide();
        }

        public void vkLogin() 
        {
            Statistic.Send(LogKeys.mdAuthLoginClick, "vk", string.Empty);
            LinkSocialNetwork(SocnetType.VKontakte);
        }

        public void okLogin()
        {
            Statistic.Send(LogKeys.mdAuthLoginClick, "ok", string.Empty);
            LinkSocialNetwork(SocnetType.Odnoklassninki);
        }

        public void fbLogin()
        {
            Statistic.Send(LogKeys.mdAuthLoginClick, "fb", string.Empty);
            LinkSocialNetwork(SocnetType.Facebook);
        }

        public void ggLogin()
        {
            Statistic.Send(LogKeys.mdAuthLoginClick, "gg", string.Empty);
            LinkSocialNetwork(SocnetType.Google);
        }

        private void LinkSocialNetwork(SocnetType type)
        {
            // The connection runs as a standalone FunctionalTask, so the button handler returns at
            // once and nothing waits on the result.
            FunctionalTask connectTask = new FunctionalTask(state => ConnectSocialNetworkAsync(type, state));
            connectTask.Start();
        }

        IEnumerator ConnectSocialNetworkAsync(SocnetType type, ProgressState state)
        {
            // Logout and the first login share one separated sub-progress. Its success and cancel
            // flags pick the branch below.
            ProgressState loginState = state.SeparateSubProgress(1.0f);
            Debug.Log("Choosing network: " + type);
            yield return SocialNetwork.instance.LogoutAsync(loginState);
            yield return SocialNetwork.instance.LoginAsync(type, loginState);

            // Retries happen only when the login failed without being cancelled. A cancelled login
            // goes straight to RestoreMD.
            if (loginState.isSuccess == false && loginState.isCanceled == false)
            {
                // With the view's default connectRetryCount of 5, up to five more login attempts
                // follow the first one.
                for (var i = 0; i < _view.connectRetryCount; i += 1)
                {
                    Debug.LogError("Failed to login social network, retrying...");
                    // Each retry waits the number of seconds in the first entry of the view's
                    // delay array, which is 1 second by default.
                    yield return new WaitForSeconds(_view.connectRetryDelay[0]);
                    // Each retry gets a fresh ProgressState, so the previous attempt's failure
                    // does not carry into the success check.
                    loginState = new ProgressState();
                    yield return state.SafeContinue(SocialNetwork.instance.LoginAsync(type, loginState));
                    if (loginState.isSuccess == true)
                    {
                        // A successful retry requests the link and exits, which skips the failure
                        // log and RestoreMD below.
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

        /// <summary>
        /// Sends the account merge request and acts on the server result. A failed request or an
        /// "error" result leaves the state uncompleted and the view shown. A "conflict" result
        /// opens the merge conflict dialog. Any other result marks the device as linked and shows a
        /// loading screen that runs the game initializer's Logout with the network type.
        /// </summary>
        IEnumerator RequestLink(ProgressState state, SocnetType type)
        {
            yield return new WaitForSeconds(0.1f);
            // The response is read from requestState.result after the request coroutine finishes.
            var requestState = state.SubProgressWithResult<AccountMergeResponse>(1.0f);
            // The request carries the logged-in user's social id, token id and the current
            // platform id, with an empty string as the last argument.
            var parameters = new AccountMergeRequest(SocialNetwork.instance.meUser.socialId, SocialNetwork.instance.meUser.tokenId, SocialNetwork.instance.currentPlatformId, string.Empty);
            yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<AccountMergeRequest, AccountMergeResponse>(requestState, parameters));

            if (requestState.isFailed || requestState.result.result == AccountMergeState.error.ToString())
            {
                yield break;
            }
            else if (requestState.result.result == AccountMergeState.conflict.ToString())
            {
                SingletonMonoBehaviour<KissUI>.instance.ShowMergeConflictDialog();
            }
            else
            {
                // The linked flag is stored in PlayerPrefs as 1 before the logout task starts on
                // the loading screen.
                PlayerPrefs.SetInt(PlayerPrefsKeys.mobileDeviceLinked, 1);
                FunctionalTaskWithParameter<SocnetType> logout = new FunctionalTaskWithParameter<SocnetType>(_game.gameInitializer.Logout, type);
                SingletonMonoBehaviour<LoadingScreen>.instance.Show(logout, true, false);
            }
            state.Complete();
            _view.Hide();
        }

        /// <summary>
        /// Logs out and logs back in with SocnetType.MobileDevice, then hides the view. The login
        /// result is not checked.
        /// </summary>
        IEnumerator RestoreMD(ProgressState state)
        {
            ProgressState loginState = state.SeparateSubProgress(1.0f);
            Debug.Log("Restore MD starting...");
            yield return SocialNetwork.instance.LogoutAsync(loginState);
            yield return SocialNetwork.instance.LoginAsync(SocnetType.MobileDevice, loginState);
            Debug.Log("Restore MD complete...");
            _view.Hide();
        }
        
    }
}
