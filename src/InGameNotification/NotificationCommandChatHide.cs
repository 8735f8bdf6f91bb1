/*
 * Execute writes nothing to the chat model, so only the invoker's onUpdated event observes this
 * command.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandChatHide : INotificationCommandChatHide<INotificationModelChat>, INotificationCommand<INotificationModelChat>
	{
		public void Execute(INotificationModelChat model)
		{
		}
	}
}
