/*
 * Execute leaves the reward model unchanged, but the invoker still notifies onUpdated subscribers
 * with this command.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandRewardHide : INotificationCommandRewardHide<INotificationModelReward>, INotificationCommand<INotificationModelReward>
	{
		public void Execute(INotificationModelReward model)
		{
		}
	}
}
