/*
 * Tabs of the daily-task dialog: DailyTasks is 0 and NoviceTasks is 1.
 */
namespace Kiss.UI.Dialogs
{
	public enum DailyTaskTabPanel
	{
		DailyTasks,
		NoviceTasks
	}
}
