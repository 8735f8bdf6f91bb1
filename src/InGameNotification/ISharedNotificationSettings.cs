/*
 * Swipe collapse limits, collapse speed and move time, shared by all notifications.
 */
namespace Kiss.InGameNotification
{
	public interface ISharedNotificationSettings
	{
		float notificationCollapsingSwipeMaxTime { get; set; }
		float notificationCollapsingSwipeMinOffset { get; set; }
		float notificationCollapsingSpeed { get; set; }
		float notificationMoveTime { get; set; }
	}
}
