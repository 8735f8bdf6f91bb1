/*
 * Shows the albums promo popup. After the base show it tells the backend this popup was shown,
 * fills the view from the promo entry in the game config and logs a statistic. GoToAlbums opens
 * the album screen through the loading screen with the source "from_promo" and closes the popup.
 */
using System.Collections;
using Kiss.Player;
using Mellemex.Utils;
using Kiss.Network;
using Kiss.Statistics;
using Kiss.Config;
using Kiss.UI.Albums;

namespace Kiss.UI.Dialogs
{
    [DialogResource("AlbumsPromoDlg", typeof (AlbumsPromoDialogView))]
    public class AlbumsPromoDialog : ADialogWithStatistics<AlbumsPromoDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            var request = new ShownPopupSaveRequest
            {
                popup = PopupType.albumsPromo
            };
            // The response to this request is not awaited; the popup keeps showing without it.
            _game.backendConnection.SendServerRequestAsync<ShownPopupSaveRequest, Newtonsoft.Json.Linq.JObject>(request);

            _view.Initialize(SingletonMonoBehaviour<GameConfig>.instance.albums.promo);
			Statistic.Send(LogKeys.albumsPromoPopupShown);
        }

        public void GoToAlbums()
        {
            var task = new FunctionalTaskWithParameter<string>(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<AlbumScreen>, "from_promo");
            // The second argument is true only when the album screen is not already cached.
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<AlbumScreen>());
            _view.Hide();
        }
    }

}
