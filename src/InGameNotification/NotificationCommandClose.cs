/*
 * Generic command for any notification model type, and Execute leaves that model unchanged.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandClose<TModel> : INotificationCommandClose<TModel>, INotificationCommand<TModel> where TModel : INotificationModelBase
	{
		public void Execute(TModel model)
		{
		}
	}
}
