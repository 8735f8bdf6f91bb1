/*
 * Takes a ContestReward passed as the show parameter and hands it to the view. GetReward, which
 * the view calls, adds the prizes to player stats, drops the reward from the pending contest
 * rewards and starts a task that reports acceptance to the action league controller by contest
 * code.
 */
using System.Collections;
using Kiss.Artifacts;
using Kiss.Stats;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("ActionLeagueRewardsDlg", typeof(ActionLeagueRewardsDialogView))]
	public class ActionLeagueRewardsDialog : ADialogWithStatistics<ActionLeagueRewardsDialogView>
	{
		public override int queueWeight
		{
			get
			{
				return 10;
			}
		}

		private ContestReward _reward;

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return state.SafeContinue(base.OnShow(state, parameter));

			// A parameter of any other type leaves _reward null and the view unfilled.
			_reward = parameter as ContestReward;

			if(_reward != null)
			{
				_view.InitializeActionLeagueReward(_reward);
			}
		}

		public void GetReward()
		{
			_game.playerStats.AddContestPrizes(_reward.rewards);
			_game.playerStats.contestStats.rewards.Remove(_reward);

			var task = new FunctionalTaskWithParameter<string>(_game.actionLeagueController.AcceptPrizeForActionContest, _reward.contestCode);
			task.Start();
		}
	}
}
