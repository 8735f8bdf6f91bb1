/*
 * Model of the league-finish dialog. On show it hands the Reward parameter to its view. When the
 * view asks for the reward, a coroutine asks the player's league stats to fetch and accept the
 * lootbox prizes for that league id. A successful, non-empty result is then given to the view,
 * which fills and shows its second page.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Mellemex.Utils;

using Kiss.Config;
using Kiss.Leagues;
using Kiss.Artifacts;
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Kiss.UI.CoinsStore;
using Kiss.UI.Effects;
using Lootbox = Kiss.Leagues.Lootbox;

namespace Kiss.UI.Dialogs
{
	[DialogResource("LeagueFinishDlg", typeof(LeagueFinishDialogView))]
	public class LeagueFinishDialog : ADialogWithStatistics<LeagueFinishDialogView>
	{
		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			_view.Initialize(parameter as Reward);
			yield return base.OnShow(state, parameter);
		}

		public override void OnHide()
		{
			base.OnHide();
		}

		public void GetReward(int leagueId)
		{
			CoroutinesHost.StartCoroutine(GetRewardCoroutine(leagueId));
		}

		IEnumerator GetRewardCoroutine(int leagueId)
		{
			ProgressWithResultState<Lootbox.Prizes> state = new ProgressWithResultState<Lootbox.Prizes>();
			yield return state.SafeContinue(_game.playerStats.league.GetAndAcceptRewards(state, leagueId));
			// A failed request, a null result or an empty prize set leaves the view on its first
			// page.
			if (state.isSuccess && state.result != null && !state.result.isEmpty)
			{
				_view.InitializeRewards(state.result);
				_view.ShowSecondPage();
			}
		}
	}
}
