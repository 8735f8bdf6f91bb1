/*
 * Sets the kiss model's timer to the float given at construction, so repeated runs always write
 * the same value.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandTimer : INotificationCommandTimer<INotificationModelKiss>, INotificationCommand<INotificationModelKiss>
	{
		float time;

		public NotificationCommandTimer (float time)
		{
			this.time = time;
		}

		public void Execute(INotificationModelKiss model)
		{
			model.timer = time;
		}
	}
}
