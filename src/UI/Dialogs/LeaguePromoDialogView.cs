/*
 * View of the league promo dialog; its handlers open the leagues screen and hide, or open the
 * rules web page.
 */
using Mellemex.Utils;
using Kiss.Config;
using Kiss.Stats;
using Kiss.Utils;

namespace Kiss.UI.Dialogs
{
	public class LeaguePromoDialogView : AnimatedAppearDialogView<LeaguePromoDialog>
	{
		public void OnShowLeaguePressed()
		{
			_model.GoToLeagueScreen();
			Hide();
		}

		public void OnHelpPressed()
		{
			// Does nothing without a loaded profile, since the URL needs the user id.
			if (PlayerStatsReadOnly.readOnly.profile != null)
				SingletonMonoBehaviour<KissUI>.instance.ShowWebView(GameConfig.instance.leagueHelpRulesTemplate.Replace("{userId}", PlayerStatsReadOnly.readOnly.profile.userId.ToString()));
		}
	}
}
