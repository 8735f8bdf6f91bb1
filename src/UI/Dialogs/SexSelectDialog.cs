/*
 * Asks the player to pick a gender in a dialog that can't be closed and isn't queued. A selection
 * starts a coroutine that sends the gender to the backend and then reloads the player profile.
 * Only when both requests succeed does it update the player stats and room profile, send a
 * statistic, continue an optional tutorial callback and hide the dialog. The exit button logs out
 * behind the loading screen instead.
 */
using System.Collections;
using Mellemex.Socnet;
using Kiss.Network;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("SexSelectDlg", typeof(SexSelectDialogView))]
	public class SexSelectDialog : ADialogWithStatistics<SexSelectDialogView>
	{
		public override bool queued
		{
			get
			{
				return false;
			}
		}

		public override bool canClose
		{
			get { return false; }
		}

		private WaitCallback _tutorialCb = null;

        public SexSelectDialog()
		{
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
            // A WaitCallback parameter is kept so the tutorial can resume after a successful
            // selection. Any other parameter leaves an earlier callback in place.
            WaitCallback cb = parameter as WaitCallback;
            if(cb != null)
                _tutorialCb = cb;

			yield return base.OnShow(state, parameter);
		}

		#region PublicFunctions
		public void SendSelectedSex(Gender sex)
		{
			CoroutinesHost.StartCoroutine(SendSex(sex));
		}

		public void Logout()
		{
			FunctionalTaskWithParameter<SocnetType> task = new FunctionalTaskWithParameter<SocnetType>(_game.gameInitializer.Logout, SocnetType.Disconnected);
			SingletonMonoBehaviour<LoadingScreen>.instance.Show(task);
			_view.Hide();
		}
		#endregion

		#region PrivateFunctions
		private IEnumerator SendSex(Gender sex)
		{
			ProgressWithResultState<SexUpdateResponse> state = new ProgressWithResultState<SexUpdateResponse>();
			yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<SexUpdateRequest, SexUpdateResponse>
            (state, new SexUpdateRequest { sex = (int)sex })
			);

			// On failure only a log line is written and the dialog stays open, so the player can
			// pick again.
			if(state.isFailed)
			{
				UnityEngine.Debug.Log("Send sex error!");
			}
			else
			{
                MeGetRequest requestParams = new MeGetRequest();
                ProgressWithResultState<Newtonsoft.Json.Linq.JObject> requestState = new ProgressWithResultState<Newtonsoft.Json.Linq.JObject>();
                yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<MeGetRequest, Newtonsoft.Json.Linq.JObject>(requestState, requestParams));
                
				if(requestState.isSuccess)
				{
					_game.playerStats.Load(requestState.result);
					_game.roomState.UpdateUserProfile();
                    Statistic.Send(Statistics.LogKeys.googleSexSelected);

                    if (_tutorialCb != null)
                        _tutorialCb.Continue();

                    _view.Hide();
				}
			}
		}
		#endregion
	}
}
