/*
 * Execute leaves the kiss model as it is, and unlike NotificationCommandKissPartnerAnswer it
 * stores no answer.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandKissMyAnswer : INotificationCommandKissMyAnswer<INotificationModelKiss>, INotificationCommand<INotificationModelKiss>
	{
		public void Execute(INotificationModelKiss model)
		{
		}
	}
}
