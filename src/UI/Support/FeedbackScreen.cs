/*
 * Feedback screen that sends the user's message, with device and OS details, to the backend and,
 * on success, returns to the previous screen after a delay. SendFeedback starts TrySend on
 * CoroutinesHost, and a successful send starts DelayExit there as well. OnHiding stops that
 * pending exit, so a screen hidden by other means does not navigate back later.
 */
using System.Collections;
using Kiss.Network;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Support
{
	[ScreenResource("FeedbackScreen", typeof(FeedbackScreenView))]
	public class FeedbackScreen : AScreenViewModel<FeedbackScreenView>
	{
		private bool _isVerbose;

		private Coroutine _hidingCoroutine;

		private float _exitDelay = 2f;

		public override bool destroyingOnHide
		{
			get
			{
				return true;
			}
		}

		public override bool canGoBack
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Shows the loading screen running UIManager.ShowPreviousScreen; the second argument is
		/// true when the previous screen is not cached.
		/// </summary>
		public void GoPreviousScreen()
		{
			FunctionalTask loadingTask = new FunctionalTask(new System.Func<ProgressState, IEnumerator>(SingletonMonoBehaviour<UIManager>.instance.ShowPreviousScreen));
			SingletonMonoBehaviour<LoadingScreen>.instance.Show(loadingTask, !SingletonMonoBehaviour<UIManager>.instance.IsPreviousScreenCached(1), false);
		}

		public void SendFeedback(int subjectId, string name, string email, string comment)
		{
			CoroutinesHost.StartCoroutine(this.TrySend(subjectId, name, email, comment));
		}

		/// <summary>
		/// A string parameter prefills the comment; any other non-null object becomes null through
		/// the as cast.
		/// </summary>
		public override IEnumerator OnShowing(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShowing(state, parameter));
			if (parameter != null)
			{
				this._view.SetComment(parameter as string);
			}
			yield break;
		}

		public override IEnumerator OnHiding(ProgressState state)
		{
			if (this._hidingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(this._hidingCoroutine);
			}
			return base.OnHiding(state);
		}

		/// <summary>
		/// Builds the request, awaits the backend call and shows failure or success on the view;
		/// the collected strings are logged only when _isVerbose is true.
		/// </summary>
		private IEnumerator TrySend(int subjectId, string name, string email, string comment)
		{
			string deviceInfo = string.Format("INFO_PROCESSOR_TYPE: {0}; INFO_DEVICE_MODEL: {1}; INFO_DEVICE_NAME: {2}; INFO_DEVICE_UNIQUE_IDENTIFIER: {3}", new object[]
			{
				SystemInfo.processorType,
				SystemInfo.deviceModel,
				SystemInfo.deviceName,
				SystemInfo.deviceUniqueIdentifier
			});
			string osInfo = string.Format("OS_INFO: {0}", SystemInfo.operatingSystem);
			if (this._isVerbose)
			{
				UnityEngine.Debug.Log("DEVICE_INFO: " + deviceInfo);
				UnityEngine.Debug.Log("OS_INFO: " + osInfo);
			}
			FeedbackSendRequest request = new FeedbackSendRequest
			{
				subjectId = subjectId,
				name = name,
				email = email,
				comment = comment,
				deviceInfo = deviceInfo,
				osInfo = osInfo,
				appVersion = Application.version
			};
			ProgressWithResultState<FeedbackSendResponse> stateResponse = new ProgressWithResultState<FeedbackSendResponse>();
			yield return stateResponse.SafeContinue(this._game.backendConnection.SendServerRequestAsync<FeedbackSendRequest, FeedbackSendResponse>(stateResponse, request));
			if (stateResponse.isFailed)
			{
				this._view.ShowResult(false);
			}
			else
			{
				this._view.ShowResult(true);
				// Stored so that OnHiding can stop the delayed exit.
				this._hidingCoroutine = CoroutinesHost.StartCoroutine(this.DelayExit());
			}
			yield break;
		}

		/// <summary>
		/// Waits _exitDelay seconds, 2 by default, then goes back.
		/// </summary>
		private IEnumerator DelayExit()
		{
			yield return new UnityEngine.WaitForSeconds(this._exitDelay);
			this.GoPreviousScreen();
			yield break;
		}
	}
}
