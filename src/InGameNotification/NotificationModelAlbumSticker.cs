/*
 * Data holder for an album sticker notification: icon URL and sticker name, plus the two delays
 * every notification model carries. The parameterless constructor leaves all of them unset, to be
 * filled through the properties.
 */
namespace Kiss.InGameNotification
{
    public class NotificationModelAlbumSticker : INotificationModelAlbumSticker, INotificationModelBase
    {
        public NotificationModelAlbumSticker()
        {
        }

        public NotificationModelAlbumSticker(string stickerIconUrl, string stickerName)
        {
            this.stickerIconUrl = stickerIconUrl;
            this.stickerName = stickerName;
        }

        public string stickerIconUrl
        {
            get;
            set;
        }

        public string stickerName
        {
            get;
            set;
        }

        public float beforeShowingDelay
        {
            get;
            set;
        }

        public float showingDelay
        {
            get;
            set;
        }
    }
}
