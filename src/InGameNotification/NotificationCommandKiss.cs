/*
 * Execute leaves the kiss model unchanged, but running it through the invoker still fires
 * onUpdated.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandKiss : INotificationCommandKiss<INotificationModelKiss>, INotificationCommand<INotificationModelKiss>
	{
		public void Execute(INotificationModelKiss model)
		{
		}
	}
}
