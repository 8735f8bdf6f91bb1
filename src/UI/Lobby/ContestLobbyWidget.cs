/*
 * Lobby widget for contests. In the normal state a press logs a click and opens the contest screen
 * through the loading screen. In the results state a press asks KissUI to check contest rewards.
 * Each Initialize clears earlier press handlers first, so only one action is ever bound.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Mellemex.Utils;

namespace Kiss.UI.Lobby
{
	public class ContestLobbyWidget : LobbyCompetitionWidget
	{
		public override void Initialize(string cupImageUrl, string title, DateTime endDate)
		{
			base.Initialize(cupImageUrl, title, endDate);
			ResetOnPress();
			onButtonPress += () => {
                Statistic.Send(Kiss.Statistics.LogKeys.contestScreenClick, string.Empty, "fromMetaWidget");

				FunctionalTask task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<Kiss.UI.Contest.ContestScreen>);
				SingletonMonoBehaviour<LoadingScreen>.instance.Show(
					task, !UIManager.instance.IsScreenCached<Kiss.UI.Contest.ContestScreen>(), false);
			};
		}

		public override void InitializeResultsState(string cupImageUrl, string title)
		{
			base.InitializeResultsState(cupImageUrl, title);

			ResetOnPress();
			onButtonPress += () => {
				KissUI.instance.CheckContestRewards();
			};
		}

		private void Awake()
		{
			_type = Type.Contest;
		}
	}
}
