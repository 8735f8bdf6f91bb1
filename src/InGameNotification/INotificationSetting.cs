/*
 * Mutable data for one notification: message, sender, delays, gift id, count, reward type, sticker
 * id, role flag and image, sending flag, type.
 */
using Kiss.Player;

namespace Kiss.InGameNotification
{
	public interface INotificationSetting
	{
		string message { get; set; }
		Profile senderProfile { get; set; }
		float appearingDelay { get; set; }
		float beforeShowDelay { get; set; }
		uint giftId { get; set; }
		uint count { get; set; }
		ProductType rewardType { get; set; }
		int albumStickerId { get; set; }
		bool isActionLeagueButtonVisible { get; set; }
		SpriteRef roleImg { get; set; }
		bool isSending { get; set; }
		NotificationType type { get; set; }
	}
}
