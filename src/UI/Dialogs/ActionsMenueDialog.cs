/*
 * Dialog for picking an action to send to another player. OnShow gives the view the receiver id,
 * the configured action list and the user HUD whenever the parameter is ShowParameters.
 * OnClickedAction starts a task that calls the action league controller's MakeAction with the
 * action index, receiver id and count.
 */
using System.Collections;
using Kiss.Advertisement;
using Kiss.Utils;
using Kiss.Config;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[System.Obsolete("No longer used")]
	[DialogResource("ActionsDlg", typeof(ActionsMenueDialogView))]
	public class ActionsMenueDialog : ADialogWithStatistics<ActionsMenueDialogView>
	{
		public class ShowParameters
		{
			public ulong resiverPlayerId;
			public Room.SelectedUserHUD userHUD;
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			// Any other parameter skips view initialization, and the base show still runs.
			if(parameter is ShowParameters)
			{
				var paramedParameter = parameter as ShowParameters;

				ulong resiverPlayerId = paramedParameter.resiverPlayerId;
				_view.Initialize(resiverPlayerId, _game.gameConfig.contestAction.actions, paramedParameter.userHUD);
			}

			yield return state.SafeContinue(base.OnShow(state, parameter));
		}

		public void OnClickedAction(int actionIndex, ulong receiverId, uint count)
		{
			// The task is started without keeping a reference, so nothing here waits for its
			// result.
			var task = new FunctionalTaskWith3Parameters<int, ulong, uint>(_game.actionLeagueController.MakeAction, actionIndex, receiverId, count);
			task.Start();
		}
	}
}
