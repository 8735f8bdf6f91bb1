/*
 * Execute leaves the chat model unchanged, but the invoker still raises onUpdated with this
 * command.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandChat : INotificationCommandChat<INotificationModelChat>, INotificationCommand<INotificationModelChat>
	{
		public void Execute(INotificationModelChat model)
		{
		}
	}
}
