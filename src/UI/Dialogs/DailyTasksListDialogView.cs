/*
 * Keeps what Initialize receives and applies it in OnShow, so Initialize must come first. OnShow
 * wires both panels with Hide as their close action, sets the timer to the day's finish time and
 * closes the dialog when the day ends.
 */
using Mellemex.Utils;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
	public class DailyTasksListDialogView : AnimatedAppearDialogView<DailyTasksListDialog>
	{
		[SerializeField] private Timer _dailyTimer;
		[SerializeField] private NoviceTaskPanel _noviceTaskPanel;
		[SerializeField] private DailyTaskPanel _dailyTaskPanel;
		[SerializeField] private TabView _dailyToggle;

		private PlayerStats _playerStats;
		private DailyTaskController _dailyTaskController;
		private int _tab;

		public void Initialize(PlayerStats playerStats, DailyTaskController dailyTaskController, DailyTaskTabPanel tab)
		{
			_playerStats = playerStats;
			_dailyTaskController = dailyTaskController;
			_tab = (int)tab;
		}

		public override void OnShow()
		{
			base.OnShow();
			_noviceTaskPanel.Initialize(_playerStats, GoToDaily, Hide);
			_dailyTaskPanel.Initialize(_dailyTaskController, Hide);
			_dailyTimer.endTime = _dailyTaskController.GetFinishTime();
			_dailyTaskController.onFinishDay += OnFinishDay;
			_dailyToggle.SelectTab(_tab);
		}

		public override void OnHide()
		{
			_noviceTaskPanel.OnHide();
			// The day-finish handler added in OnShow is removed here, so repeated shows don't
			// stack handlers.
			_dailyTaskController.onFinishDay -= OnFinishDay;
			base.OnHide();
		}

		private void GoToDaily()
		{
			// The novice panel invokes this callback to switch to tab index 0.
			_dailyToggle.SelectTab(0);
		}

		private void OnFinishDay()
		{
			Hide();
		}
	}
}
