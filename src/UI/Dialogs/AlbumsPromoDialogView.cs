/*
 * Displays a promo's title, description and image, and passes the albums button press to the
 * dialog model. With no promo, the dialog hides itself at once.
 */
using Kiss.Albums;
using Kiss.Network;
using Kiss.UI;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Config;
using Kiss.Utils;
using Kiss.UI;
using Kiss.UI.Albums;


namespace Kiss.UI.Dialogs
{
    public class AlbumsPromoDialogView : AnimatedAppearDialogView<AlbumsPromoDialog>
    {
        [SerializeField]
        Text _title;
        [SerializeField]
        Text _description;
        [SerializeField]
        RemoteRawImage _albumIcon;

        public void Initialize(Promo promo)
        {
            if (promo == null)
            {
                Hide();
                return;
            }

            _title.text = promo.title;
            // The ":question:" token is stripped from the description before it is shown.
            _description.text = promo.promoDescription.Replace(":question:", string.Empty);
			// "{resolution}" in the image URL is replaced with Resolution.currentName before the
			// image is loaded.
			_albumIcon.Load(promo.promoImageUrl.Replace("{resolution}", Kiss.Utils.Resolution.currentName));
        }

        public void OnToAlbumsBtnPressed()
        {
            _model.GoToAlbums();
        }
    }
}
