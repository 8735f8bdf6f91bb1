/*
 * Command interfaces for notifications. Each is a single Execute over a model, and every named
 * interface below adds no members; it only gives each notification kind and action a distinct
 * type. Close and timer apply to any kind. Kiss, message, chat, gift, album sticker, role and
 * action each have a base, a show and a hide interface, while reward and text have only show and
 * hide.
 */
namespace Kiss.InGameNotification
{
	public interface INotificationCommand<TModel>
	{
		void Execute(TModel model);
	}

	/// <summary>
	/// Because these add no members, one class can implement several of them for the same model and
	/// still needs only one Execute.
	/// </summary>
	public interface INotificationCommandClose<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandTimer<TModel> : INotificationCommand<TModel> { }

	/// <summary>
	/// Kiss alone also has commands for the player's own answer and for the partner's answer.
	/// </summary>
	public interface INotificationCommandKiss<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandKissShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandKissHide<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandKissMyAnswer<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandKissPartnerAnswer<TModel> : INotificationCommand<TModel> { }

	public interface INotificationCommandMessage<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandMessageShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandMessageHide<TModel> : INotificationCommand<TModel> { }

	public interface INotificationCommandChat<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandChatShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandChatHide<TModel> : INotificationCommand<TModel> { }

	public interface INotificationCommandGift<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandGiftShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandGiftHide<TModel> : INotificationCommand<TModel> { }

	public interface INotificationCommandAlbumSticker<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandAlbumStickerShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandAlbumStickerHide<TModel> : INotificationCommand<TModel> { }

	public interface INotificationCommandRole<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandRoleShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandRoleHide<TModel> : INotificationCommand<TModel> { }

	public interface INotificationCommandAction<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandActionShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandActionHide<TModel> : INotificationCommand<TModel> { }

	public interface INotificationCommandRewardShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandRewardHide<TModel> : INotificationCommand<TModel> { }

	public interface INotificationCommandTextShow<TModel> : INotificationCommand<TModel> { }
	public interface INotificationCommandTextHide<TModel> : INotificationCommand<TModel> { }
}
