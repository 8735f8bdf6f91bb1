/*
 * Lobby widget for leagues. A press normally opens the leagues screen, and in the results state it
 * checks league rewards. ActivateSVipIcon swaps in a one-time promo: it shows the icon and hides
 * the x2 badge. The next press hides the icon, calls the supplied callback, restores the badge,
 * opens the VIP promo dialog and rebinds the normal league handler.
 */
using UnityEngine;
using System;
using Kiss.Stats;
using Mellemex.Utils;
using Mellemex.Utils.UI;

namespace Kiss.UI.Lobby
{
	public class LeagueLobbyWidget : LobbyCompetitionWidget
	{
		[SerializeField]
		private GameObject _sVipImage;
		private Action _disableSVipIcon;

		public override void Initialize(string cupImageUrl, string title, DateTime endDate)
		{
			base.Initialize(cupImageUrl, title, endDate);
			SetupLeagueButtonHandler();
		}

		public override void InitializeResultsState(string cupImageUrl, string title)
		{
			base.InitializeResultsState(cupImageUrl, title);

			ResetOnPress();
			onButtonPress += () => {
				KissUI.instance.CheckLeaguesReward();
			};
		}

		public void ActivateSVipIcon(Action disableSVipIcon)
		{
			_disableSVipIcon = disableSVipIcon;
			_sVipImage.SetActive(true);

			// Remembers whether the x2 badge was on, so the press handler can turn it back on
			// after the promo has been shown.
			var x2Save = false;
			if (isX2Active) {
				x2Save = true;
				isX2Active = false;
			}
			ResetOnPress();
			onButtonPress += () => {
				_sVipImage.SetActive(false);
				if (_disableSVipIcon != null) {
					_disableSVipIcon();
				}
				if (x2Save) {
					isX2Active = true;
				}
				KissUI.instance.ShowDialogImmediately<Dialogs.VipPromoDialog>("fromBottomWidget");
				SetupLeagueButtonHandler();
				Statistic.Send(Statistics.LogKeys.sVipWidgetClick, "bottom", "");
			};

			Statistic.Send(Statistics.LogKeys.sVipWidgetChange, "bottom", "");
		}

		private void Awake()
		{
			_type = Type.League;
		}

		private void SetupLeagueButtonHandler()
		{
			ResetOnPress();
			onButtonPress += () => {
                Statistic.Send(Kiss.Statistics.LogKeys.leagueScreenClick, string.Empty, "fromMetaWidget");

				FunctionalTask task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<Kiss.UI.Leagues.LeaguesScreen>);
				SingletonMonoBehaviour<LoadingScreen>.instance.Show(
					task, !UIManager.instance.IsScreenCached<Kiss.UI.Leagues.LeaguesScreen>(), false);
			};
		}
	}
}
