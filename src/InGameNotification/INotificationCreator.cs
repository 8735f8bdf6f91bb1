/*
 * Creates a notification from a built notification setting.
 */
namespace Kiss.InGameNotification
{
	public interface INotificationCreator
	{
		void CreateNotification(INotificationSetting settings);
	}
}
