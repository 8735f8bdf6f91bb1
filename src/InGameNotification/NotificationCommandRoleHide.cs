/*
 * Execute writes no role model field, yet passing it through the invoker still fires onUpdated.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandRoleHide : INotificationCommandRoleHide<INotificationModelRole>, INotificationCommand<INotificationModelRole>
	{
		public void Execute(INotificationModelRole model)
		{
		}
	}
}
