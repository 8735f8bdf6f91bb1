/*
 * Execute leaves the message model unchanged, but the invoker still raises onUpdated with this
 * command.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandMessage : INotificationCommandMessage<INotificationModelMessage>, INotificationCommand<INotificationModelMessage>
	{
		public void Execute(INotificationModelMessage model)
		{
		}
	}
}
