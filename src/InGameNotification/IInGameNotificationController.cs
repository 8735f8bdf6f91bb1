/*
 * Controller contract that exposes a notification creator and a bridge.
 */
namespace Kiss.InGameNotification
{
	public interface IInGameNotificationController
	{
		INotificationCreator notificationCreator { get; }
		INotificationBridge notificationBridge { get; }
	}
}
