/*
 * Four tuning values shared by all notifications. NotificationsShower adds notificationMoveTime,
 * in seconds, to its show and hide waits.
 */
using Kiss.InGameNotification;
using Kiss.Player;

namespace Kiss.InGameNotification
{
   public class SharedNotificationSettings : ISharedNotificationSettings
   {
      public SharedNotificationSettings()
      {
      }

      public float notificationCollapsingSwipeMaxTime { get; set; }
      public float notificationCollapsingSwipeMinOffset { get; set; }
      public float notificationCollapsingSpeed { get; set; }
      public float notificationMoveTime { get; set; }
   }
}
