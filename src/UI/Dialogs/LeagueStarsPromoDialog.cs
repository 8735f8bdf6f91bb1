/*
 * Model for the league stars promo. Once the base show finishes, it tells the backend that this
 * promo popup was shown, without waiting for a reply. GoToLeagueScreen opens the leagues screen as
 * a task run behind the loading screen.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("LeagueStarsPromoDlg", typeof(LeagueStarsPromoDialogView))]
    public class LeagueStarsPromoDialog : ADialogWithStatistics<LeagueStarsPromoDialogView>
    {
        public void GoToLeagueScreen()
        {
            var task = new FunctionalTask(new System.Func<ProgressState, IEnumerator>(UIManager.instance.ShowScreenAsync<LeaguesScreen>));
            LoadingScreen.instance.Show(task);
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return base.OnShow(state, parameter);
            var request = new ShownPopupSaveRequest() {popup = PopupType.leagueStarsPromo};
            _game.backendConnection.SendServerRequestAsync<ShownPopupSaveRequest, JObject>(request, null, null);
            yield break;
        }
    }
}
