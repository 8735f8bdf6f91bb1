/*
 * Execute modifies no album sticker field, yet passing it to the invoker still notifies onUpdated
 * subscribers.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandAlbumStickerHide : INotificationCommandAlbumStickerHide<INotificationModelAlbumSticker>, INotificationCommand<INotificationModelAlbumSticker>
	{
		public void Execute(INotificationModelAlbumSticker model)
		{
		}
	}
}
