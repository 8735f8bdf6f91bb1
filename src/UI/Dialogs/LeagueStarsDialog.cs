/*
 * Model for the daily stars result dialog. After the base show, it passes a list of group
 * profiles, if that was the parameter, to the view for display, then logs a shown statistic with
 * the player's current league id. GetRewards sends a seen request with no callbacks.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using Kiss.Network;
using Kiss.Statistics;
using Kiss.UI.Vip;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("LeagueStarsDlg", typeof(LeagueStarsDialogView))]
    public class LeagueStarsDialog : ADialogWithStatistics<LeagueStarsDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
            // Any other parameter type leaves the view uninitialized, but the statistic is still
            // sent.
            if (parameter is System.Collections.Generic.List<Kiss.Leagues.GroupProfile>)
            {
                _view.Initialize(parameter as System.Collections.Generic.List<Kiss.Leagues.GroupProfile>);
            }
			Statistic.Send(LogKeys.starsDayShown, 1, string.Empty, _game.playerStats.league.leagueId.ToString(), string.Empty);
        }

        public void GetRewards()
        {
            _game.backendConnection.SendServerRequestAsync<SeenLeagueStarsGroupRequest, JObject>(new SeenLeagueStarsGroupRequest(), null, null);
        }
    }
}
