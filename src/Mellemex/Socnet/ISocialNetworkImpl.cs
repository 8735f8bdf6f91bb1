/*
 * Base for social-network logins that run as coroutines and report through a ProgressState. Each
 * subclass supplies its own login, isLogged turns true once meUser is set, and logout clears
 * meUser. Initialize does nothing, and the album and photo loaders complete at once with empty
 * lists unless a subclass overrides them.
 */
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;

namespace Mellemex.Socnet
{
	public abstract class ISocialNetworkImpl
	{
		public virtual bool isLogged
		{
			get { return meUser != null; }
		}

		public abstract SocnetType socnetType { get; }

		public MeUser meUser { get; protected set; }
		public List<User> friends { get; protected set; }

		public virtual IEnumerator Initialize(ProgressState state)
		{
			yield break;
		}

		public abstract IEnumerator LoginAsync(ProgressState state);

		public virtual IEnumerator LogoutAsync(ProgressState state)
		{
			meUser = null;
			state.Complete();
			yield break;
		}

		public virtual IEnumerator LoadPhotoAlbumsAsync(ProgressWithResultState<List<PhotoAlbum>> state)
		{
			state.result = new List<PhotoAlbum>();
			state.Complete();
			yield break;
		}

		public virtual IEnumerator LoadPhotosInAlbumAsync(ProgressWithResultState<List<Photo>> state, string albumId)
		{
			state.result = new List<Photo>();
			state.Complete();
			yield break;
		}
	}
}
