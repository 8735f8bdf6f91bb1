/*
 * Model of the league reward dialog, queued with weight 10. On show it passes the Reward to its
 * view. GetReward adds the prizes to the player's stats, removes that reward from the league's
 * pending list, notifies listeners, then starts a request telling the backend the prizes for that
 * league were given.
 */
using System.Collections;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("LeagueRewardsDlg", typeof(LeagueRewardDialogView))]
	public class LeagueRewardDialog : ADialogWithStatistics<LeagueRewardDialogView>
	{
		Reward _reward;

		public override int queueWeight => 10;

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			// The view is initialized only after the base show completes.
			yield return state.SafeContinue(base.OnShow(state, parameter));

			_reward = parameter as Reward;
			_view.Initialize(_reward);
		}

		public void GetReward()
		{
			// Local state changes and the listener call all happen before task.Start, so listeners
			// already see the reward removed.
			_game.playerStats.AddPrizes(_reward.prizes);
			_game.playerStats.league.rewards.Remove(_reward);

			var task = new FunctionalTaskWithResultAndParameter<JObject, LeagueGivePrizesRequest>(_game.backendConnection.SendServerRequestAsync
				, new LeagueGivePrizesRequest { leagueId = _reward.prevLeagueId });

			if (PlayerStatsReadOnly.readOnly.league.onRewardsChanged != null)
			{
				PlayerStatsReadOnly.readOnly.league.onRewardsChanged();
			}

			task.Start();
		}
	}
}
