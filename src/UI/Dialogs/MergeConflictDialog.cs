/*
 * Resolves an account merge conflict: the user either confirms merging into the social account or
 * cancels. A confirm sends the answer to the backend. On success it records the device link and
 * runs a full relogin behind the loading screen. A failed request, or an error or conflict reply,
 * falls back to the cancel path, which logs out, logs back in with the mobile device account and
 * hides the dialog.
 */
using System.Collections;
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;
using Kiss.Network;
using Kiss.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("MergeConflictDlg",typeof(MergeConflictDialogView))]
	public class MergeConflictDialog : ADialogWithStatistics<MergeConflictDialogView>
	{
		public void SendMergeAnswer(string answer)
		{
			var _sendMergeTask = new FunctionalTaskWithParameter<string>(SendMergeAnswerProcess, answer);
			_sendMergeTask.Start();
		}

		public void CancelMerge()
		{
			var _restoreMDTask = new FunctionalTask(RestoreMD);
			_restoreMDTask.Start();
		}

		private IEnumerator RestoreMD(ProgressState state)
		{
			// Both the logout and the login report into this one sub-progress, which takes the
			// whole weight of the task.
			var loginState = state.SeparateSubProgress(1f);

			Debug.Log("Restore MD starting...");
			yield return SocialNetwork.instance.LogoutAsync(loginState);
			yield return SocialNetwork.instance.LoginAsync(SocnetType.MobileDevice, loginState);
			Debug.Log("Restore MD complete...");

			_view.Hide();
		}

		private IEnumerator SendMergeAnswerProcess(ProgressState state, string answer)
		{
			var requestState = state.SubProgressWithResult<AccountMergeResponse>(1f);

			var parameters = new AccountMergeRequest(SocialNetwork.instance.meUser.socialId, SocialNetwork.instance.meUser.tokenId,SocialNetwork.instance.currentPlatformId, answer);
			
			yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<AccountMergeRequest, AccountMergeResponse>(requestState, parameters));

			// A failed request and both the error and conflict reply strings count as a refused
			// merge, and each restores the device login instead.
			if (requestState.isFailed || requestState.result.result == AccountMergeState.error.ToString() ||
				requestState.result.result == AccountMergeState.conflict.ToString())
			{
				CancelMerge();
				yield break;
			}

			// Marks the mobile device as linked before the relogin starts.
			PlayerPrefs.SetInt(PlayerPrefsKeys.mobileDeviceLinked, 1);

			var reloginTask = new FunctionalTaskWithParameter<SocnetType>(_game.gameInitializer.Logout,
				SocialNetwork.instance.currentSocnet);

			LoadingScreen.instance.Show(reloginTask, true, false);
			_game.roomState.UpdateUserProfile();

			state.Complete();
		}
		
		public void ShowMergeConfirmDialog()
		{
			var dialogParameter = new MessageConfirmationDialogData()
			{
				title = LocalizationData.instance.GetString("unity_autoreg_confirm_choose_account", "Do you really want to switch?"),
				description = LocalizationData.instance.GetString("unity_autoreg_choose", "Please confirm the registration through the social network and the fact of deleting of your temporary account."),
				buttonTextYes = LocalizationData.instance.GetString("unity_autoreg_authorization", "Authorization"),
				buttonTextNo = LocalizationData.instance.GetString("unity_cancel", "Cancel"),
				onButtonYesPressed = () =>
				{
				SendMergeAnswer(MergeVariant.social.ToString());
				},
				onButtonNoPressed = () =>
				{
					UIManager.instance.HideDialog<MessageConfirmationDialog>();
					CancelMerge();
				}
			};

			UIManager.instance.ShowDialog<MessageConfirmationDialog>(dialogParameter);
			// The merge dialog hides right after opening the confirmation, so the confirmation's
			// buttons decide what follows.
			_view.Hide();
		}
	}
}
