/*
 * View model for the album list screen. After the screen shows, it loads the user's photo albums
 * from the social network and passes them to the view. It goes back, or on to PhotosScreen with
 * the chosen album as the screen parameter, behind the loading screen.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss;
using Mellemex.Socnet;
using Mellemex.Utils;

namespace Kiss.UI.PlayerProfile.ChangePhoto
{
	[ScreenResource("PhotoAlbumsScreen", typeof (PhotoAlbumsScreenView))]
	public class PhotoAlbumsScreen : AScreenViewModel<PhotoAlbumsScreenView>
	{
        public override bool canGoBack { get { return true; } }

        public void ShowPreviousScreen()
		{
			FunctionalTask task = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
			// The second argument is true only when the previous screen is not cached.
			LoadingScreen.instance.Show(task, false == UIManager.instance.IsPreviousScreenCached(1), false);
		}

		public void GoToPhotosScreen(PhotoAlbum album)
		{
			FunctionalTaskWithParameter<object> task = new FunctionalTaskWithParameter<object>(UIManager.instance.ShowScreenAsync<PhotosScreen>,album);
			LoadingScreen.instance.Show(task);
		}

		protected override IEnumerator OnPostShowing(ProgressState state)
		{
            var subState = state.SubProgressWithResult<List<PhotoAlbum>>(1f);
			yield return subState.SafeContinue(SocialNetwork.instance.LoadPhotoAlbumsAsync(subState));
			// If loading fails, the view keeps whatever items it already had, and the progress
			// state is still completed.
			if (subState.isSuccess)
			{
				_view.SetAlbums(subState.result);
			}
            state.Complete();
		}
	}
}
