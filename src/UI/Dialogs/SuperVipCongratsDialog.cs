/*
 * Claims the super VIP reward from the backend. TakeReward starts a task that sends one
 * SuperVipGetReward request, and that request gets the whole progress weight.
 */
using Kiss.Network;
using Mellemex.Utils;
using System.Collections;

namespace Kiss.UI.Dialogs {

	[DialogResource("SuperVipCongratsDlg", typeof(SuperVipCongratsDialogView))]
	public class SuperVipCongratsDialog : ADialogWithStatistics<SuperVipCongratsDialogView> {

        public void TakeReward() {
            var task = new FunctionalTask(SuperVipGetReward);
            task.Start();
        }

        public IEnumerator SuperVipGetReward(ProgressState state) {
            // The sub-progress carries the whole weight of 1 and holds the typed server response.
            var requestState = state.SubProgressWithResult<SuperVipGetReward>(1f);
            yield return state.SafeContinue(
                _game.backendConnection.SendServerRequestAsync<SuperVipGetReward, SuperVipGetReward>(requestState, new SuperVipGetReward()));
        }
    }
}
