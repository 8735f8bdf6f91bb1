/*
 * Execute writes no kiss model field, and the invoker passes the model to onUpdated subscribers as
 * it was.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandKissHide : INotificationCommandKissHide<INotificationModelKiss>, INotificationCommand<INotificationModelKiss>
	{
		public void Execute(INotificationModelKiss model)
		{
		}
	}
}
