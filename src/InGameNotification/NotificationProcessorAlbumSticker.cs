/*
 * Queues album-sticker notifications and reacts when the user clicks one. A click command from the
 * commands invoker opens the album screen through the loading screen and then closes the
 * notification. Queueing, dequeuing and close-command handling come unchanged from
 * NotificationProcessorBase.
 */
using Mellemex.Utils;
using Kiss.Albums;
using Kiss.UI;
using Kiss.UI.Albums;
using Kiss.UI.Room;


namespace Kiss.InGameNotification
{
    using IAlbumStickerProcessor =
    INotificationProcessorAlbumSticker<INotificationCommandsInvoker<INotificationModelAlbumSticker,
            INotificationCommand<INotificationModelAlbumSticker>>,
        INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>>;


    public class
        NotificationProcessorAlbumSticker :
        NotificationProcessorBase<INotificationCommandsInvoker<INotificationModelAlbumSticker,
                INotificationCommand<INotificationModelAlbumSticker>>, INotificationModelAlbumSticker,
            INotificationCommand<INotificationModelAlbumSticker>>,
        IAlbumStickerProcessor
    {
        /// <summary>
        /// The invoker is built around a blank NotificationModelAlbumSticker; countMax only sets
        /// the base overflow threshold.
        /// </summary>
        public NotificationProcessorAlbumSticker(int countMax) : base(countMax,
                                                                      new
                                                                          NotificationCommandsInvoker
                                                                          <
                                                                              INotificationModelAlbumSticker,
                                                                              INotificationCommand
                                                                              <INotificationModelAlbumSticker>>(
                                                                              new
                                                                                  NotificationModelAlbumSticker
                                                                                      ()
                                                                          )
                                                                     )
        {
            // Added on top of the base class's own subscription, so each update reaches both
            // handlers: the base reacts to close commands and this one to sticker clicks.
            commandsInvoker.onUpdated += OnUpdated;
        }

        private void OnUpdated(INotificationCommand<INotificationModelAlbumSticker> command,
                               INotificationModelAlbumSticker model)
        {
            if (command is INotificationCommandAlbumSticker<INotificationModelAlbumSticker>)
            {
                OnAlbumStickerClicked();
                // Raises onNotificationClosed once the album screen request has been handed to the
                // loading screen.
                Close();
            }
        }


        private void OnAlbumStickerClicked()
        {
            // Wraps the async screen opening, with RoomScreen.fromFirstPopup as its parameter, so
            // the loading screen can run it; the second argument is true only when AlbumScreen is
            // not already cached.
            var openScreenTask = new FunctionalTaskWithParameter<string>(UIManager.instance.ShowScreenAsync<AlbumScreen>, RoomScreen.fromFirstPopup);
            LoadingScreen.instance.Show(openScreenTask, !UIManager.instance.IsScreenCached<AlbumScreen>());
        }
    }
}
