/*
 * Execute leaves the album sticker model unchanged, but the invoker still reports this command
 * through onUpdated.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandAlbumSticker : INotificationCommandAlbumSticker<INotificationModelAlbumSticker>, INotificationCommand<INotificationModelAlbumSticker>
	{
		public void Execute(INotificationModelAlbumSticker model)
		{
		}
	}
}
