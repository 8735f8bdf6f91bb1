/*
 * Claims the super VIP daily reward in the same way as the congratulation dialog. TakeReward
 * starts a task that sends one SuperVipGetReward request through the backend connection, and the
 * request's sub-progress gets the full weight.
 */
using Kiss.Network;
using Mellemex.Utils;
using System.Collections;

namespace Kiss.UI.Dialogs {

	[DialogResource("SuperVipDailyRewardDlg", typeof(SuperVipDailyRewardDialogView))]
	public class SuperVipDailyRewardDialog : ADialogWithStatistics<SuperVipDailyRewardDialogView> {

        public void TakeReward() {
            var task = new FunctionalTask(SuperVipGetReward);
            task.Start();
        }

        public IEnumerator SuperVipGetReward(ProgressState state) {
            var requestState = state.SubProgressWithResult<SuperVipGetReward>(1f);
            yield return state.SafeContinue(
                _game.backendConnection.SendServerRequestAsync<SuperVipGetReward, SuperVipGetReward>(requestState, new SuperVipGetReward()));
        }
    }
}
