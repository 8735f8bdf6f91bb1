/*
 * Album tile that shows an album's title, a localized photo count and, when there is one, a cover
 * image. It reports the album to listeners when clicked.
 */
using UnityEngine;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	public class PhotoAlbumItem : MonoBehaviour
	{
		[SerializeField] RemoteRawImage _coverImage;
		[SerializeField] UnityEngine.UI.Text _titleText;
		[SerializeField] UnityEngine.UI.Text _countText;

		Mellemex.Socnet.PhotoAlbum _photoAlbum;

		public event System.Action<Mellemex.Socnet.PhotoAlbum> onClick;
        public void SetPhotoAlbum(Mellemex.Socnet.PhotoAlbum album)
		{
			_photoAlbum = album;
			Setup();
		}

		void Setup()
		{
			_titleText.text = _photoAlbum.title;
			// The count replaces {amount} in the localized pattern, so with the shown default
			// pattern and a count of 12 the label reads "12 photo".
			_countText.text = Kiss.Utils.LocalizationData.instance.GetString("n_photo", "{amount} photo").Replace("{amount}",_photoAlbum.count.ToString());
			if (_photoAlbum.coverPhoto != null)
			{
				// Requests the cover link that matches the raw image's size in pixels, so the
				// download fits the displayed area.
				_coverImage.Load(_photoAlbum.coverPhoto.GetPhotoLinkBySize(_photoAlbum.coverPhoto.GetSizeInPixels(_coverImage.rawImage.rectTransform)));
			}
		}

		public void OnClick()
		{
			if (onClick != null)
			{
				onClick(_photoAlbum);
			}
		}
	}
}
