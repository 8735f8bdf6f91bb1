/*
 * Builds the album grid. Each SetAlbums call destroys the current tiles and instantiates one
 * PhotoAlbumItem for each album that has photos. Each tile's click goes to the view model, which
 * opens that album's photos.
 */
using System.Collections.Generic;
using Mellemex.Socnet;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	public class PhotoAlbumsScreenView : SpinnerLoadingScreen<PhotoAlbumsScreen>
	{
		[SerializeField]
		Text _titileText;
		[SerializeField]
		GridLayoutGroup _itemsGrid;
		[SerializeField]
		PhotoAlbumItem _itemPrefab;
		List<PhotoAlbum> _albums;


		public void SetAlbums(List<PhotoAlbum> albums)
		{
			_albums = albums;
			Setup();
		}

		void Setup()
		{
			ClearCurrentItems();
			foreach (var album in _albums)
			{
				// Albums with zero photos get no tile.
				if (album.count == 0)
				{
					continue;
				}
				PhotoAlbumItem item = Object.Instantiate(_itemPrefab.gameObject, _itemsGrid.transform).GetComponent<PhotoAlbumItem>();
				item.SetPhotoAlbum(album);
				item.onClick += OnAlbumClicked;
			}
		}

		public void OnBackButtonPressed()
		{
			_viewModel.ShowPreviousScreen();
		}

		void ClearCurrentItems()
		{
			// Destroy is deferred to the end of the frame, so childCount does not shrink inside
			// this loop and every index stays valid.
			for (int i = 0; i < _itemsGrid.transform.childCount; i++)
			{
				var child = _itemsGrid.transform.GetChild(i).gameObject;
				Destroy(child);
			}
		}

		void OnAlbumClicked(PhotoAlbum photoAlbum)
		{
			_viewModel.GoToPhotosScreen(photoAlbum);
		}
	}
}
