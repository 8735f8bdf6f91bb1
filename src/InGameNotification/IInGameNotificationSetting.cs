/*
 * Settings for in-game notifications, as returned by the builder. They hold timing values, verbose
 * logging, get-only references to room state, player stats, the backend connection, game config,
 * the controller view and the shared settings, and one processor slot per notification kind. Each
 * slot is typed by invoker, model and command, so all three refer to the same kind.
 */
using Kiss.Config;
using Kiss.Network;
using Kiss.Room;
using Kiss.Stats;

namespace Kiss.InGameNotification
{
	public interface IInGameNotificationSetting
	{
		/// <summary>
		/// Reports on the processors together; each processor also carries its own isEmpty through
		/// IEmpty.
		/// </summary>
		bool isProcessorsEmpty { get; }
		/// <summary>
		/// The timing and logging values are settable after Build, unlike the get-only service
		/// references below.
		/// </summary>
		float delay { get; set; }
		float flushDelay { get; set; }
		bool isVerboseLoggingEnabled { get; set; }

		RoomState gameRoomState { get; }
		PlayerStats gamePlayerStats { get; }
		BackendConnection backendConnection { get; }
		GameConfig gameConfig { get; }
		IInGameNotificationControllerView inGameNotificationControllerView { get; }
		ISharedNotificationSettings sharedNotificationSettings { get; }
		/// <summary>
		/// The shower is settable, unlike the references above.
		/// </summary>
		INotificationsShower notificationsShower { get; set; }

		/// <summary>
		/// Nine processor slots, one per notification kind, all settable, so a processor can be
		/// attached or replaced after the setting exists.
		/// </summary>
		INotificationProcessorAlbumSticker<INotificationCommandsInvoker<INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>>, INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>> notificationProcessorAlbumSticker { get; set; }
		INotificationProcessorChat<INotificationCommandsInvoker<INotificationModelChat, INotificationCommand<INotificationModelChat>>, INotificationModelChat, INotificationCommand<INotificationModelChat>> notificationProcessorChat { get; set; }
		INotificationProcessorGift<INotificationCommandsInvoker<INotificationModelGift, INotificationCommand<INotificationModelGift>>, INotificationModelGift, INotificationCommand<INotificationModelGift>> notificationProcessorGift { get; set; }
		INotificationProcessorKiss<INotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>>, INotificationModelKiss, INotificationCommand<INotificationModelKiss>> notificationProcessorKiss { get; set; }
		INotificationProcessorMessage<INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>>, INotificationModelMessage, INotificationCommand<INotificationModelMessage>> notificationProcessorMessage { get; set; }
		INotificationProcessorReward<INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>>, INotificationModelReward, INotificationCommand<INotificationModelReward>> notificationProcessorReward { get; set; }
		INotificationProcessorText<INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>>, INotificationModelText, INotificationCommand<INotificationModelText>> notificationProcessorText { get; set; }
		INotificationProcessorRole<INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>>, INotificationModelRole, INotificationCommand<INotificationModelRole>> notificationProcessorRole { get; set; }
		INotificationProcessorMentor<INotificationCommandsInvoker<INotificationModelMentor, INotificationCommand<INotificationModelMentor>>, INotificationModelMentor, INotificationCommand<INotificationModelMentor>> notificationProcessorMentor { get; set; }
	}
}
