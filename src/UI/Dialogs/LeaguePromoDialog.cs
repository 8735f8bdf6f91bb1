/*
 * Model of the league promo dialog. After the base show finishes, it tells the backend the league
 * popup was shown. GoToLeagueScreen opens the leagues screen behind the loading screen.
 */
using System.Collections;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("LeaguePromoDlg", typeof(LeaguePromoDialogView))]
	public class LeaguePromoDialog : ADialogWithStatistics<LeaguePromoDialogView>
	{
		public void GoToLeagueScreen()
		{
			FunctionalTask goToLeaguesScreen = new FunctionalTask(UIManager.instance.ShowScreenAsync<Kiss.UI.Leagues.LeaguesScreen>);
			LoadingScreen.instance.Show(goToLeaguesScreen);
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return base.OnShow(state, parameter);

			ShownPopupSaveRequest r = new ShownPopupSaveRequest { popup = PopupType.league };
			// The request is not yielded on, so OnShow finishes without waiting for the reply.
			_game.backendConnection.SendServerRequestAsync<ShownPopupSaveRequest, JObject>(r);
			yield break;
		}
	}
}
