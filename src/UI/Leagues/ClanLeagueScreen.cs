/*
 * Screen model for the clan league screen. Going back runs through the loading screen. Showing the
 * screen first sends an open statistic with an optional source string, then draws the view from
 * cached data. It then reloads the league and redraws only if the reload succeeds.
 */
using System.Collections;
using System.Diagnostics;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Kiss.UI.Leagues
{
    [ScreenResource("ClanLeaguesScreen", typeof(ClanLeagueScreenView))]
    public class ClanLeagueScreen : AScreenViewModel<ClanLeagueScreenView>
    {
        public override bool canGoBack
        {
            get { return true; }
        }

        public void GoPreviousScreen()
        {
            var goBackFunc = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
            // The loading screen's flag is true exactly when the previous screen is not cached.
            LoadingScreen.instance.Show(goBackFunc, !UIManager.instance.IsPreviousScreenCached());
        }

		public override IEnumerator OnShowing(ProgressState state, object parameter = null)
		{
			Statistic.Send(LogKeys.clubLeagueScreenOpened, string.Empty, parameter is string ? parameter as string : string.Empty);
			// Drawing the cached data first gives the screen content while the reload runs.
			_view.Initialize(_game.playerStats.clanLeague, _game.gameConfig.clanLeagueConfig);
			yield return state.SafeContinue(_game.playerStats.clanLeague.LoadClubLeague(state));
			// On failure the cached drawing stays, and the state is still completed.
			if (state.isSuccess)
			{
				_view.Initialize(_game.playerStats.clanLeague, _game.gameConfig.clanLeagueConfig);
			}
			state.Complete();
		}
    }
}
