/*
 * Fluent builder for one notification's setting. Each Add step sets one part, such as message,
 * sender, gift id and count, sticker, delays, role or type, and returns the builder until Build.
 */
using Kiss.Player;

namespace Kiss.InGameNotification
{
	public interface INotificationBuilder
	{
		INotificationBuilder AddMessage(string message);
		INotificationBuilder AddSendingFlag(bool isSending);
		INotificationBuilder AddSenderProfile(Profile senderProfile);
		INotificationBuilder AddGift(uint id, uint count);
		INotificationBuilder AddAlbumsStickerId(int stickerId);
		INotificationBuilder AddShowingDelay(float time);
		INotificationBuilder AddBeforeShowingDelay(float time);
		/// <summary>
		/// A role takes the league button flag and the role image in one step.
		/// </summary>
		INotificationBuilder AddRole(bool isActionLeagueButtonVisible, SpriteRef roleImg);
		INotificationBuilder AddType(NotificationType type);
		INotificationSetting Build();
	}
}
