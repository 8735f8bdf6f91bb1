/*
 * Execute modifies no message model field, yet passing it through the invoker still notifies
 * onUpdated subscribers.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandMessageHide : INotificationCommandMessageHide<INotificationModelMessage>, INotificationCommand<INotificationModelMessage>
	{
		public void Execute(INotificationModelMessage model)
		{
		}
	}
}
