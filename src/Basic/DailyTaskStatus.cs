namespace Kiss.Basic
{
	public enum DailyTaskStatus
	{
		inProgress,
		tasksCompleted,
		rewardCollected,
		done,
		closed
	}
}
