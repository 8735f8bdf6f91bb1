/*
 * Execute leaves the role model unchanged, but the invoker still raises onUpdated with this
 * command.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandRole : INotificationCommandRole<INotificationModelRole>, INotificationCommand<INotificationModelRole>
	{
		public void Execute(INotificationModelRole model)
		{
		}
	}
}
