/*
 * When executed, copies a template sticker model's two delays, icon URL and sticker name onto the
 * model being updated.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandAlbumStickerShow : INotificationCommandAlbumStickerShow<INotificationModelAlbumSticker>, INotificationCommand<INotificationModelAlbumSticker>
	{
		public NotificationCommandAlbumStickerShow (INotificationModelAlbumSticker model)
		{
			_model = model;
		}

		public void Execute(INotificationModelAlbumSticker model)
		{
			// The fields are read from _model when Execute runs, so changes made to the template
			// after construction are carried over.
			model.beforeShowingDelay = _model.beforeShowingDelay;
			model.showingDelay = _model.showingDelay;
			model.stickerIconUrl = _model.stickerIconUrl;
			model.stickerName = _model.stickerName;
		}

		INotificationModelAlbumSticker _model;
	}
}
