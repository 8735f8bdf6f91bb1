/*
 * View model for one album's photos. OnShowing stores the album passed as the screen parameter.
 * OnPostShowing then loads the album's photos, reverses them, splits them into rows and hands the
 * rows and the album title to the view. Saving a photo updates the local profile, sends the change
 * to the backend and navigates back.
 */
using System.Collections;
using System.Collections.Generic;
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss;
using Kiss.Network;
using Kiss.Basic;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	[ScreenResource("PhotosScreen", typeof (PhotosScreenView))]
	public class PhotosScreen : AScreenViewModel<PhotosScreenView>
	{
        public override bool canGoBack { get { return true; } }
        PhotoAlbum _album;

        override public IEnumerator OnShowing(ProgressState state, object parameter = null)
        {
            _album = parameter as PhotoAlbum;
            state.Complete();
            yield break;
        }
        protected override IEnumerator OnPostShowing(ProgressState state)
		{
			// Without an album parameter nothing is loaded.
			if (_album == null)
			{
				yield break;
			}

            var substate = state.SubProgressWithResult<List<Photo>>(0.8f);
			yield return substate.SafeContinue(SocialNetwork.instance.LoadPhotosInAlbumAsync(substate,_album.id));
			List<Photo> photoResult = substate.result;

			// Reverses the loaded list in place, so photos appear in the opposite order to the one
			// the load returned.
			photoResult.Reverse();

			List<PhotoItemsRowData> data = GenerateRowData(photoResult);

			_view.SetRowsData(data);
			_view.SetScreenTitle(_album.title);
			state.Complete();
		}


		/// <summary>
		/// Splits photos into rows of at most maxItemsCount. With 7 photos, photos 0-2 fill the
		/// first row. At photo 3 that row is stored and a new row starts with photo 3, and the same
		/// happens at photo 6. The last row is added after the loop, giving rows of 3, 3 and 1. An
		/// empty list gives no rows.
		/// </summary>
		List<PhotoItemsRowData> GenerateRowData(List<Photo> photos)
		{
			int index = 0;
			List<PhotoItemData> rowItemsData = new List<PhotoItemData>();
			List<PhotoItemsRowData> result = new List<PhotoItemsRowData>();
			for (int i = 0;i<photos.Count;i++)
			{
				PhotoItemData element = new PhotoItemData(photos[i]);
				if (index < PhotoItemsRowData.maxItemsCount)
				{
					rowItemsData.Add(new PhotoItemData(photos[i]));
					index++;
				}
				else
				{
					result.Add(new PhotoItemsRowData(rowItemsData));
					rowItemsData = new List<PhotoItemData>{element};
					index = 1;
				}
			}
			if (rowItemsData.Count > 0)
			{
				result.Add(new PhotoItemsRowData(rowItemsData));
			}
			return result;
		}

		public void ShowPreviousScreen()
		{
			FunctionalTaskWithParameter<int> task = new FunctionalTaskWithParameter<int>(UIManager.instance.ShowPreviousScreen, 2);
			LoadingScreen.instance.Show(task, false == UIManager.instance.IsPreviousScreenCached(1), false);
		}

		public void SavePhoto(Photo photo)
		{
			// The local profile photo is replaced before the request goes out, and no response
			// callbacks are passed, so the screen leaves without waiting for the server.
			_game.playerStats.profile.photo = new UserPhoto(photo);
			MeEditPhoto request = new MeEditPhoto(photo);
			_game.backendConnection.SendServerRequestAsync<MeEditPhoto, Newtonsoft.Json.Linq.JObject>(request, null, null);
			ShowPreviousScreen();
		}
	}
}
