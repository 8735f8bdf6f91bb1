/*
 * Fluent builder for the notification settings: each Add step returns the builder so calls chain,
 * and Build ends the chain with the finished setting.
 */
namespace Kiss.InGameNotification
{
	public interface IInGameNotificationSettingBuilder
	{
		/// <summary>
		/// One step per processor kind, nine in all, matching the setting's nine processor slots.
		/// </summary>
		IInGameNotificationSettingBuilder AddMessageNotificationProcessor();
		IInGameNotificationSettingBuilder AddKissNotificationProcessor();
		IInGameNotificationSettingBuilder AddGiftNotificationProcessor();
		IInGameNotificationSettingBuilder AddChatNotificationProcessor();
		IInGameNotificationSettingBuilder AddRewardNotificationProcessor();
		IInGameNotificationSettingBuilder AddAlbumStickerNotificationProcessor();
		IInGameNotificationSettingBuilder AddTextNotificationProcessor();
		IInGameNotificationSettingBuilder AddRoleNotificationProcessor();
		IInGameNotificationSettingBuilder AddMentorNotificationProcessor();
		/// <summary>
		/// Only the appearing delay is named in seconds; the other float steps carry no unit here.
		/// </summary>
		IInGameNotificationSettingBuilder AddNotificationAppearingDelay(float delayInSec);
		IInGameNotificationSettingBuilder AddAlbumStickerFlushDelay(float flushDelay);
		IInGameNotificationSettingBuilder AddVerboseLogging(bool isVerboseLoggingEnabled);
		/// <summary>
		/// These four steps match the four values of the shared notification settings.
		/// </summary>
		IInGameNotificationSettingBuilder AddNotificationMoveTime(float time);
		IInGameNotificationSettingBuilder AddNotificationCollapsingSwipeMaxTime(float swipeMaxTime);
		IInGameNotificationSettingBuilder AddNotificationCollapsingSwipeMinOffset(float swipeMinOffset);
		IInGameNotificationSettingBuilder AddNotificationCollapsingSpeed(float speed);
		IInGameNotificationSetting Build();
	}
}
