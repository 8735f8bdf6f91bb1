/*
 * Execute changes no mentor model field, yet running it through the invoker still notifies
 * onUpdated subscribers.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandActionHide : INotificationCommandActionHide<INotificationModelMentor>, INotificationCommand<INotificationModelMentor>
	{
		public void Execute(INotificationModelMentor model)
		{
		}
	}
}
