/*
 * Daily task status; done and closed alias the second and third values.
 */
namespace Kiss.Basic
{
	public enum DailyTaskStatus
	{
		inProgress,
		tasksCompleted,
		rewardCollected,
		done = tasksCompleted,
		closed = rewardCollected
	}
}
