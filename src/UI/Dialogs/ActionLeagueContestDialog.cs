/*
 * Shows a one-time promo dialog for the action league. canShow stays true only until a
 * player-prefs key exists, and OnShow writes that key, so once the dialog has been displayed it
 * reports that it cannot be shown again. The action button starts a loading screen that opens
 * ActionLeaguesScreen and then hides the dialog, while the back buttons only hide it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Kiss.ActionLeague;
using Kiss.UI.ActionLeague;
using Kiss.UI.Room;
using Kiss.Utils;
using Kiss.Config;

namespace Kiss.UI.Dialogs
{
	[DialogResource("ActionLeagueContestDialog", typeof(ActionLeagueContestDialogView))]
	public class ActionLeagueContestDialog : ADialogWithStatistics<ActionLeagueContestDialogView>
	{
		public static bool canShow
		{
			get
			{
				// Only whether the key exists matters; the stored string is never read.
				return !PlayerPrefs.HasKey(PlayerPrefsKeys.actionLeaguePromoShown);
			}
		}

		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			_view.Initialize();
			// The view raises these events from the buttons it wired in Initialize.
			_view.onClicked += OnClickedAction;
			_view.onClickedBack += OnClickedBack;
			Statistic.Send(Statistics.LogKeys.actionLeagueDialogOpened);
			PlayerPrefs.SetString(PlayerPrefsKeys.actionLeaguePromoShown, "shown");

			yield return state.SafeContinue(base.OnShow(state, parameter));
		}

		private void OnClickedBack()
		{
			_view.Hide();
		}

		public override void OnHide()
		{
			base.OnHide();
			_view.onClicked -= OnClickedAction;
		}

		private void OnClickedAction()
		{
			var task = new FunctionalTaskWithParameter<string>(
				                      SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ActionLeaguesScreen>,
				                      "from_action_league_contest_dialog");
			
			// Whether ActionLeaguesScreen still has to be built, meaning it is not cached yet,
			// goes in as the second argument.
			SingletonMonoBehaviour<LoadingScreen>.instance.Show(
				task, 
				!SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ActionLeaguesScreen>(),
				false);

			_view.Hide();
		}
	}
}
