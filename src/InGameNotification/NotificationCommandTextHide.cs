/*
 * Execute leaves the text model unchanged, but the invoker still raises onUpdated with this
 * command.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandTextHide :  INotificationCommandTextHide<INotificationModelText>, INotificationCommand<INotificationModelText>
	{
		public void Execute(INotificationModelText model)
		{
		}
	}
}
