/*
 * View-side contract of the notification controller. It reports verbose logging and the rect where
 * stickers are placed, and Init receives the shared settings together with one command invoker per
 * notification kind.
 */
using UnityEngine;

namespace Kiss.InGameNotification
{
	public interface IInGameNotificationControllerView
	{
		bool isVerboseLoggingEnabled { get; }
		RectTransform stickerPlace { get; }

		/// <summary>
		/// Takes nine invokers (kiss, message, chat, gift, reward, album sticker, text, role and
		/// mentor). Each pairs one model with commands over that same model, so an invoker accepts
		/// only commands written for its kind.
		/// </summary>
		void Init(
			  ISharedNotificationSettings sharedNotificationSettings
			, INotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>> kissNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>> messageNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelChat, INotificationCommand<INotificationModelChat>> chatNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelGift, INotificationCommand<INotificationModelGift>> giftNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>> rewardNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>> albumStickerNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>> textNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>> roleNotificationComandsInvoker
			, INotificationCommandsInvoker<INotificationModelMentor, INotificationCommand<INotificationModelMentor>> mentorNotificationComandsInvoker
		);
	}
}
