/*
 * Scroll widget for a single photo. It accepts only PhotoItemData, loads the photo sized to its
 * image rect, shows a selection marker on request and forwards its data when clicked.
 */
using Mellemex.Socnet;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	public class PhotoItem : IScrollElementWidget
	{
		[SerializeField]
		RemoteRawImage _image;
		[SerializeField]
		ImageEx _selectedImage;

		PhotoItemData _photoData;


		void Setup()
		{
			if (_photoData.photo != null)
			{
				_image.Load(_photoData.photo.GetPhotoLinkBySize(_photoData.photo.GetSizeInPixels(_image.rawImage.rectTransform)));
			}
		}

		public void OnClick()
		{
			if (onClicked != null)
			{
				onClicked(_photoData);
			}
		}

		public override void SetupData(IScrollElementData data)
		{
			// Data of any other type is ignored, and the widget keeps its previous photo.
			if (!(data is PhotoItemData))
			{
				return;
			}
			_photoData = data as PhotoItemData;
			Setup();
		}

		public void SetChosen(bool chosen)
		{
			_selectedImage.gameObject.SetActive(chosen);
		}

	}

}
