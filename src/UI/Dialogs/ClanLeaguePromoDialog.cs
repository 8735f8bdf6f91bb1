/*
 * Backs the clan league promo dialog. On show it tells the backend that the promo was displayed,
 * ignoring the reply, then tells the view whether the player is in a clan. Info opens the rules
 * page with the player's id substituted into the template. Search opens the clan search screen
 * through the loading screen; both actions close the dialog.
 */
using System.Collections;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Clans;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	[DialogResource("ClanLeaguePromoDlg", typeof(ClanLeaguePromoDialogView))]
	public class ClanLeaguePromoDialog : ADialogWithStatistics<ClanLeaguePromoDialogView>
	{
		public void OnInfoPressed()
		{
			// Without a profile nothing happens and the dialog stays open.
			if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null)
			{
				SingletonMonoBehaviour<KissUI>.instance.ShowWebView(
					SingletonMonoBehaviour<GameConfig>.instance.clanLeagueHelpRulesTemplate.Replace("{userId}", ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId.ToString()));
				_view.Hide();
			}
		}

		public void OnSearchPressed()
		{
			var task = new FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ClanSearchScreen>, "from_promo");
			// The loading screen is asked to load only when the search screen is not already
			// cached.
			var loadScreen = !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ClanSearchScreen>();
			SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, loadScreen);
			_view.Hide();
		}
		
		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return base.OnShow(state, parameter);

			ShownPopupSaveRequest request = new ShownPopupSaveRequest
			{
				popup = PopupType.clanLeague
			};

			_game.backendConnection.SendServerRequestAsync<ShownPopupSaveRequest, JObject>(request, null, null);
			
			// Counts as not in a clan when the profile is missing.
			var haveClan = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null && ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.isInClan;
			_view.Initialize(haveClan);
			yield break;
		}
	}
}
