/*
 * Opens the daily tasks list on one tab. An explicit DailyTaskTabPanel parameter decides the tab;
 * otherwise the daily tab opens while undone quests remain, and the novice tab opens after that.
 * The view gets stats, controller and tab once base show completes.
 */
using System.Collections;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
	[DialogResource("DailyTasksListDlg", typeof(DailyTasksListDialogView))]
	public class DailyTasksListDialog : ADialogWithStatistics<DailyTasksListDialogView>
	{
		public override IEnumerator OnShow(ProgressState state, object parameter = null)
		{
			yield return base.OnShow(state, parameter);

			DailyTaskTabPanel tab;
			if (parameter is DailyTaskTabPanel) 
			{
				tab = (DailyTaskTabPanel)parameter;
			}
			else if (_game.dailyTaskController.isHaveUndoneQuests)
			{
				tab = DailyTaskTabPanel.DailyTasks;
			}
			else
			{ 
				tab = DailyTaskTabPanel.NoviceTasks;
			}
			_view.Initialize(_game.playerStats, _game.dailyTaskController, tab);
		}
	}
}
