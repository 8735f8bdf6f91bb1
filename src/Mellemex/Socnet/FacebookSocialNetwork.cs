/*
 * Implements the social network over the Facebook Unity SDK as coroutines. Each callback-based SDK
 * call is bridged by a WaitCallback, which the coroutine yields until the callback calls Continue.
 * Login requests profile and photo permissions only when not already logged in, then loads the
 * current user through Graph. Album and photo loading also go through Graph, and failures are
 * reported on the passed progress state rather than thrown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Mellemex.Utils;
using Newtonsoft.Json.Linq;

namespace Mellemex.Socnet
{
	public class FacebookSocialNetwork : ISocialNetworkImpl
	{
		static readonly string[] _permissions = { "public_profile", "user_photos" };

		public override bool isLogged
		{
			get { return FB.IsLoggedIn; }
		}

		public override SocnetType socnetType
		{
			get { return SocnetType.Facebook; }
		}

		public override IEnumerator Initialize(ProgressState state)
		{
			// Returns at once when the SDK is already initialized.
			if (FB.IsInitialized)
				yield break;

			var sync = new WaitCallback();
			FB.Init(sync.Continue);
			yield return sync;
		}

		public override IEnumerator LoginAsync(ProgressState state)
		{
			if (!FB.IsLoggedIn)
			{
				var sync = new WaitCallback();
				FB.LogInWithReadPermissions(_permissions, result =>
				{
					// Cancellation and errors are each reported through the state, but Continue
					// runs in every case, so the yield below always resumes.
					if (result.Cancelled)
						state.OnCancelled();
					else if (!string.IsNullOrEmpty(result.Error))
						state.OnFailed("Facebook login failed: " + result.Error);
					sync.Continue();
				});
				yield return sync;
				// Stops before loading the user when login has marked the state failed.
				if (state.isFailed)
					yield break;
			}

			// Login counts for 0.3 of the progress, and loading the user fills a further 0.3
			// sub-range.
			state.IncreaseProgress(0.3f);
			yield return state.SafeContinue(RequestMeUser(state.SubProgress(0.3f)));
		}

		public override IEnumerator LogoutAsync(ProgressState state)
		{
			FB.LogOut();
			meUser = null;
			state.Complete();
			yield break;
		}

		public override IEnumerator LoadPhotoAlbumsAsync(ProgressWithResultState<List<PhotoAlbum>> state)
		{
			JObject data = null;
			yield return Graph("/me/albums?fields=id,name,count,cover_photo", state, x => data = x);
			if (state.isFailed)
				yield break;

			var albums = new List<PhotoAlbum>();
			foreach (var item in Items(data))
			{
				// Albums without a cover photo get a null cover id, and a missing count becomes 0.
				string coverId = item["cover_photo"] != null ? (string)item["cover_photo"]["id"] : null;
				albums.Add(new PhotoAlbum((string)item["id"], (string)item["name"], (uint?)item["count"] ?? 0, coverId));
			}
			state.result = albums;
			state.Complete();
		}

		public override IEnumerator LoadPhotosInAlbumAsync(ProgressWithResultState<List<Photo>> state, string albumId)
		{
			JObject data = null;
			yield return Graph("/" + albumId + "/photos?fields=id,images", state, x => data = x);
			if (state.isFailed)
				yield break;

			state.result = Items(data).Select(x => new Photo(x.ToObject<FacebookPhoto>())).ToList();
			state.Complete();
		}

		IEnumerator RequestMeUser(ProgressState state)
		{
			JObject data = null;
			yield return Graph("/me?fields=id,first_name,last_name", state, x => data = x);
			if (state.isFailed)
				yield break;

			string id = (string)data["id"];
			// First and last names fall back to empty strings, gender is always Unknown, and the
			// picture URL is built from the user id.
			meUser = new MeUser(id, AccessToken.CurrentAccessToken.TokenString, (string)data["first_name"] ?? string.Empty,
				(string)data["last_name"] ?? string.Empty, Gender.Unknown, 0, "https://graph.facebook.com/" + id + "/picture?type=large");
			state.Complete();
		}

		IEnumerator Graph(string query, ProgressState state, System.Action<JObject> onResult)
		{
			var sync = new WaitCallback();
			FB.API(query, HttpMethod.GET, result =>
			{
				// On error only the state is marked failed and onResult is skipped, so callers
				// check isFailed before reading what it would have set.
				if (!string.IsNullOrEmpty(result.Error))
					state.OnFailed("Facebook request " + query + " failed: " + result.Error);
				else
					onResult(JObject.FromObject(result.ResultDictionary));
				sync.Continue();
			});
			yield return sync;
		}

		static IEnumerable<JToken> Items(JObject data)
		{
			// Returns the data array, or an empty one when it is missing or not an array, so
			// callers can iterate without checks.
			return data["data"] as JArray ?? new JArray();
		}
	}
}
