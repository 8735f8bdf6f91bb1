/*
 * A plain mutable holder for one notification's settings: text, sender profile, delays, gift,
 * reward and sticker data, role image, flags and type. It has no logic, and each property keeps
 * its default until set.
 */
using Kiss.InGameNotification;
using Kiss.Player;

namespace Kiss.InGameNotification
{
   public class NotificationSetting : INotificationSetting
   {
      public NotificationSetting()
      {
      }

      public string message { get; set; }
      public Profile senderProfile { get; set; }
      public float appearingDelay { get; set; }
      public float beforeShowDelay { get; set; }
      public uint giftId { get; set; }
      public uint count { get; set; }
      public ProductType rewardType { get; set; }
      public int albumStickerId { get; set; }
      public bool isActionLeagueButtonVisible { get; set; }
      public SpriteRef roleImg { get; set; }
      public bool isSending { get; set; }
      public NotificationType type { get; set; }
   }
}
