/*
 * Execute leaves the mentor model unchanged, but the invoker still raises onUpdated with this
 * command.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandAction : INotificationCommandAction<INotificationModelMentor>, INotificationCommand<INotificationModelMentor>
	{
		public void Execute(INotificationModelMentor model)
		{
		}
	}
}
