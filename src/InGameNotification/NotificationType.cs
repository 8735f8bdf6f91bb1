/*
 * Notification type: none as the default, or mentor.
 */
namespace Kiss.InGameNotification
{
	public enum NotificationType
	{
		none,
		mentor
	}
}
