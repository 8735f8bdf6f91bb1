/*
 * Lobby widget for the club league. On press it opens the clan search screen for a player without
 * a clan, and otherwise the clan league screen, each through the loading screen. In the results
 * state a press opens the rewards dialog instead. Each Initialize call clears earlier press
 * handlers before adding its own.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Leagues;
using System;
using System.Linq;
using Mellemex.Utils;

namespace Kiss.UI.Lobby
{
	public class ClubLeagueLobbyWidget : LobbyCompetitionWidget
	{
		[SerializeField]
		protected ImageEx _placeholder;

		public override void Initialize(string cupImageUrl, string title, DateTime endDate)
		{
			base.Initialize(cupImageUrl, title, endDate);

			_placeholder.gameObject.SetActive(cupImageUrl == null);
			ResetOnPress();
			onButtonPress += () => {
				var clubLeague = Mellemex.Utils.ReadOnlySingletonMonoBehaviour<Kiss.Stats.PlayerStats, Kiss.Stats.PlayerStatsReadOnly>.readOnly.clanLeague;
				// A missing clan league record counts as haventLeague, so it takes the league
				// screen branch, not clan search.
				var status = clubLeague != null ? clubLeague.status : ClanLeagueStatus.haventLeague;
				if (status == ClanLeagueStatus.haventClan) {
                        Statistic.Send(Kiss.Statistics.LogKeys.clubLeagueWidgetPressed, string.Empty, "fromMetaWidget");

						FunctionalTask task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<Kiss.UI.Clans.ClanSearchScreen>);
						SingletonMonoBehaviour<LoadingScreen>.instance.Show(
							task, !UIManager.instance.IsScreenCached<Kiss.UI.Clans.ClanSearchScreen>(), false);
				} else {
                    Statistic.Send(Kiss.Statistics.LogKeys.clubLeagueWidgetPressed, string.Empty, "fromMetaWidget");

					var task = new FunctionalTaskWithParameter<object>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<Kiss.UI.Leagues.ClanLeagueScreen>, "fromMetaWidget");
					SingletonMonoBehaviour<LoadingScreen>.instance.Show(
						task, !UIManager.instance.IsScreenCached<Kiss.UI.Leagues.ClanLeagueScreen>(), false);
				}
			};
		}

		public override void InitializeResultsState(string cupImageUrl, string title)
		{
			base.InitializeResultsState(cupImageUrl, title);

			_placeholder.gameObject.SetActive(false);
			ResetOnPress();
			onButtonPress += () => {
				// FirstOrDefault yields null when the reward list is empty, and that null is what
				// the dialog receives.
				KissUI.instance.ShowDialogImmediately<Kiss.UI.Dialogs.ClanLeagueRewardsDialog>(
					Mellemex.Utils.ReadOnlySingletonMonoBehaviour<Kiss.Stats.PlayerStats, Kiss.Stats.PlayerStatsReadOnly>.readOnly.clanLeague.clanLeagueRewards.FirstOrDefault());
			};
		}

		private void Awake()
		{
			_type = Type.ClubLeague;
		}
	}
}
