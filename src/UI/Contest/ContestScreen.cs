/*
 * View model for the contest screen. OnShowing draws from any contest stats already held and sends
 * a daily-task trigger. OnPostShowing then loads contest data with 90% of the progress budget and
 * draws again. Drawing splits the contest users into up to four subgroups with rewards looked up
 * by place and passes them to ContestScreenView. The back and rules actions are invoked from the
 * view.
 */
using System.Collections;
using Kiss.Config;
using Kiss.Network;
using Kiss.Stats;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Mellemex.Utils;

namespace Kiss.UI.Contest {

	[ScreenResource("ContestScreen", typeof(ContestScreenView))]
	public class ContestScreen : AScreenViewModel<ContestScreenView> {


		public override bool canGoBack { get { return true; } }


		public override IEnumerator OnShowing(Mellemex.Utils.ProgressState state, object parameter = null) {

			// Drawing before the load shows held data at once; UpdateView does nothing while
			// contestStats is null.
			UpdateView();
			CheckDailyTaskTrigger();

			state.Complete();
			yield break;

		}
		

		protected override IEnumerator OnPostShowing(Mellemex.Utils.ProgressState state) {

			var requestState = state.SubProgress(0.9f);
			yield return requestState.SafeContinue(_game.playerStats.LoadContest(requestState));
			requestState.Complete();
			UpdateView();
			
		}


		private void CheckDailyTaskTrigger() {

			if (GameConfig.instance.dailyTaskEnabled) {
				// Sent without awaiting, and with null callbacks, so the response is not used.
				_game.backendConnection.SendServerRequestAsync<DailyTaskTriggerRequest, JObject>(
					new DailyTaskTriggerRequest {
						trigger = "events.main"
					}, null, null
				);
			}

		}


		private void UpdateView() {

			if (PlayerStats.readOnly.contestStats != null) {

				var contest = PlayerStats.readOnly.contestStats.contest;
				var subgroups = DivideIntoSubgroups(PlayerStats.readOnly.contestStats.users, contest.rewards, contest.limit);
				_view.SetData(contest, subgroups);

			}

		}


		/// <summary>
		/// Users are taken in list order. The user at index i joins subgroup i+1 only if i &lt; 3
		/// and their points are strictly above limit; everyone else joins subgroup 4. Example with
		/// limit 100 and points 250, 120, 90, 300: subgroup 1 gets 250, subgroup 2 gets 120, and
		/// subgroup 4 gets 90 and 300. Subgroup 3 stays empty.
		/// </summary>
		private List<ContestSubgroupReadOnly> DivideIntoSubgroups(List<ContestUserReadOnly> users, List<ContestPrizes> prizesForPlaces, uint limit) {

			int numOfSubgroups = 4;
			var subgroups = new List<ContestSubgroup>();

			for (int i = 1; i <= numOfSubgroups; ++i) {

				// Find returns null when no prize entry has this place; the view treats null
				// rewards specially.
				var prizes = prizesForPlaces.Find(prizes2 => prizes2.place == i);
				var subgroup = new ContestSubgroup();
				subgroup.rewards = prizes;
				subgroup.place = i;
				subgroups.Add(subgroup);

			}

			int index = 0;

			foreach (var user in users) {

				if (user.user.contestPoints > limit && index < numOfSubgroups - 1) {
					subgroups[index].users.Add(user);
				} else {
					subgroups[numOfSubgroups - 1].users.Add(user);
				}

				++index;

			}

			// Subgroup 1 is kept even when empty, where its widget shows the no-leaders
			// placeholder. Other empty subgroups are dropped, like subgroup 3 in the example
			// above.
			subgroups.RemoveAll(subgroup => subgroup.place > 1 && (subgroup.users == null || subgroup.users.Count == 0));
			List<ContestSubgroupReadOnly> subgroups2 = subgroups.Select(subgroup => {
				return new ContestSubgroupReadOnly(subgroup);
			}).ToList();
			return subgroups2;

		}


		public void ShowPreviousScreen() {
		
			// The second argument is true when the previous screen is not cached.
			LoadingScreen.instance.Show(new FunctionalTask(UIManager.instance.ShowPreviousScreen), !UIManager.instance.IsPreviousScreenCached(1), false);
			
		}


		public void ShowContestRules() {
			
			if (GameConfig.instance.contests != null) {
				KissUI.instance.ShowWebView(GameConfig.instance.contests.contestRulesUrlTemplate);
			}

		}
		
	}

}
