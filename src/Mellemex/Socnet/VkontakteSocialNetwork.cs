/*
 * Implements VKontakte login, logout, profile, friends and photo loading as Unity coroutines over
 * the VK plugin singleton. Every request follows the same path: build a VKRequest with a method
 * url, let its callback release a WaitCallback, yield on that, check request.error, then parse the
 * JSON "response" node with Json.NET. RequestMeUser, run from LoginAsync, stores meUser, and both
 * GetPhotosDetails and RequestFriends read meUser.socialId, so login has to complete first.
 * Progress and errors travel through the ProgressState passed in, and nested steps get sub-states
 * carved out of it.
 */
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Mellemex.Socnet {

	public class VkontakteSocialNetwork: ISocialNetworkImpl {


		public VkontakteSocialNetwork() {
		}
		
		public override bool isLogged {
			get { return com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.IsUserLoggedIn; }
		}

		public override SocnetType socnetType {
			get { return SocnetType.VKontakte; }
		}

		/// <summary>
		/// Logs in through the plugin only when needed, then fetches the own profile. A stale
		/// session is handled once by logging out and starting over.
		/// </summary>
		public override IEnumerator LoginAsync(ProgressState state) {
			// If the plugin already has a session, the login dialog is skipped and only the
			// profile request runs.
			if(!com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.IsUserLoggedIn) {
				WaitCallback sync = new WaitCallback();

				// Denial marks the state cancelled and still releases the wait, so the coroutine
				// resumes instead of hanging. The isFailed check after the wait then decides
				// whether to go on.
				EventHandler<com.playGenesis.VkUnityPlugin.Error> accessDeniedCb = delegate(object x, com.playGenesis.VkUnityPlugin.Error error) {
					UnityEngine.Debug.Log("VK Access denied: "+error.error_msg+"\n"+error.fullJson);
					state.OnCancelled();
					sync.Continue();
				};

				// Handlers are attached before Login() so that a callback raised during the call
				// is not missed. They are removed after the wait so later login events cannot
				// release this finished WaitCallback.
				com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedIn   += sync.Continue;
				com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.AccessDenied += accessDeniedCb;

				com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Login();
				
				yield return sync; // wait user input (Logging)

				com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedIn   -= sync.Continue;
				com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.AccessDenied -= accessDeniedCb;
				
				if (state.isFailed) {
					yield break;
				}
			}
			
			state.IncreaseProgress(0.3f);
			// The profile request reports into a sub-progress slice of 0.3, after the fixed 0.3
			// step for the login itself.
			yield return state.SafeContinue(RequestMeUser(state.SubProgress(0.3f)));

			if (state.isFailed) {
				// An "invalid session" error means the plugin session can no longer be used. The
				// code logs out, clears the error so the old message does not stay on the shared
				// state, and reruns LoginAsync with the same state.
				if (state.error.Contains("invalid session")) {
					ProgressState logoutProgress = new ProgressState();
					yield return state.SafeContinue(LogoutAsync(logoutProgress));
					if (logoutProgress.isFailed) {
						yield break;
					}
					state.error = string.Empty;
					yield return state.SafeContinue(LoginAsync(state));
					yield break;
				} else {
					yield break;
				}
			}
		}



		/// <summary>
		/// Resumes only once the plugin raises LoggedOut. The handler is detached afterwards so it
		/// does not react to later logouts.
		/// </summary>
		public override IEnumerator LogoutAsync(ProgressState state) {
			WaitCallback sync = new WaitCallback();

			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedOut += sync.Continue;

			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Logout();
			
			yield return sync;

			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.LoggedOut -= sync.Continue;
		}

		/// <summary>
		/// Loads album metadata, then fetches all cover photos in one photos.getById call (0.2 of
		/// the progress) and attaches each cover to the album whose coverId matches the photo id.
		/// </summary>
		public override IEnumerator LoadPhotoAlbumsAsync(ProgressWithResultState<List<PhotoAlbum>> state) {
			WaitCallback waitCallback = new WaitCallback();
			com.playGenesis.VkUnityPlugin.VKRequest request = new com.playGenesis.VkUnityPlugin.VKRequest();
			request.url = "photos.getAlbums?need_system=true";
			request.CallBackFunction = (vkRequest) => {
				waitCallback.Continue();
			};
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Call(request);
			yield return waitCallback;

			// A request error is recorded by setting error and calling Complete, whereas a
			// malformed body goes through OnFailed.
			if (request.error != null) {
				state.error = "Receiving VK user photo albums failed: ".Plus(request.error.error_msg);
				state.Complete();
				yield break;
			}

			JObject data = JObject.Parse(request.response);
			JToken response;
			if ((data == null) || !data.TryGetValue("response", out response)) {
				UnityEngine.Debug.LogError("Vkontakte: failed to parse user photo albums json: missing response node");
				state.OnFailed("Failed to parse json");
				yield break;
			}

			List<PhotoAlbum> albums = new List<PhotoAlbum>();
			List<string> photoIds = new List<string>();
			JArray items = response["items"] as JArray;
			foreach (var item in items) {
				// Any field missing from an item falls back to 0 or an empty string, so the album
				// is still created.
				long id = 0;
				JToken jToken = item["id"];
				if (jToken != null) {
					id = jToken.ToObject<System.Int64>();
				}

				ulong thumb_id = 0;
				JToken jToken2 = item["thumb_id"];
				if (jToken2 != null) {
					thumb_id = jToken2.ToObject<ulong>();
				}

				uint size = 0;
				JToken jToken3 = item["size"];
				if (jToken3 != null) {
					size = jToken3.ToObject<System.UInt32>();
				}

				string title = string.Empty;
				JToken jToken4 = item["title"];
				if (jToken4 != null) {
					title = jToken4.ToObject<string>();
				}

				// The same thumb_id string serves as the album's cover id and goes into photoIds,
				// which lets the returned photos be matched back to their albums.
				PhotoAlbum album = new PhotoAlbum(id.ToString(), title, size, thumb_id.ToString());
				albums.Add(album);
				photoIds.Add(thumb_id.ToString());
			}

			ProgressWithResultState<List<Photo>> photosState = state.SeparateSubProgressWithResult<List<Photo>>(0.2f);
			yield return photosState.SafeContinue(GetPhotosDetails(photoIds, photosState));

			// A null result from the detail request counts as no photos. The albums are returned
			// anyway, without updated covers.
			foreach (var photo in photosState.result ?? new List<Photo>()) {
				var album = albums.Find((photoAlbum) => photoAlbum.coverId == photo.id);
				if (album != null) {
					album.UpdateCoverPhoto(photo);
				}
			}
			state.result = albums;
		}

		public override IEnumerator LoadPhotosInAlbumAsync(ProgressWithResultState<List<Photo>> state, string albumId) {
			WaitCallback waitCallback = new WaitCallback();
			com.playGenesis.VkUnityPlugin.VKRequest request = new com.playGenesis.VkUnityPlugin.VKRequest();
			// Asks for up to 1000 photos in a single call, and no further pages are requested.
			request.url = "photos.get?album_id=" + albumId + "&count=" + 1000;
			request.CallBackFunction = (vkRequest) => {
				waitCallback.Continue();
			};
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Call(request);
			yield return waitCallback;

			if (request.error != null) {
				state.error = "Receiving VK photos from album with id".Plus(albumId)
					.Plus(" failed: ").Plus(request.error.error_msg);
				state.Complete();
				yield break;
			}

			JObject data = JObject.Parse(request.response);
			JToken response;
			if ((data == null) || !data.TryGetValue("response", out response)) {
				UnityEngine.Debug.LogError("Vkontakte: failed to parse photos from album with id" + albumId
					+ " json: missing response node");
				state.error = "Failed to parse json";
				state.Complete();
				yield break;
			}

			JToken responseItems = response["items"];
			// A response without "items" counts as an empty album and completes successfully with
			// an empty list.
			if (responseItems == null) {
				state.result = new List<Photo>();
				state.Complete();
				yield break;
			}

			// Json.NET maps each item onto VkontaktePhoto through its JsonProperty names, and each
			// one is then wrapped as a Photo.
			List<VkontaktePhoto> vkPhotos = responseItems.ToObject<List<VkontaktePhoto>>();
			IEnumerable<Photo> photos = vkPhotos.Select((VkontaktePhoto vkPhoto) => new Photo(vkPhoto));
			state.result = photos.ToList();
			state.Complete();
		}

		/// <summary>
		/// Resolves photo ids to full photo records, addressing each photo as owner_photo with the
		/// logged-in user as owner.
		/// </summary>
		private IEnumerator GetPhotosDetails(List<string> photoIds, ProgressWithResultState<List<Photo>> state) {
			WaitCallback waitCallback = new WaitCallback();
			string paramsString = string.Empty;
			uint index = 0;
			foreach (var photoId in photoIds) {
				// Builds a comma list without a trailing comma. For socialId "5" and ids
				// ["10","11"], the first pass adds "5_10," (index 0 is not Count-1), the second
				// adds "5_11" and gives "5_10,5_11".
				paramsString = paramsString.Plus(meUser.socialId).Plus("_")
											.Plus(photoId).Plus((index == photoIds.Count - 1) ? string.Empty : ",");
				index++;
			}
			
			com.playGenesis.VkUnityPlugin.VKRequest request = new com.playGenesis.VkUnityPlugin.VKRequest();
			request.url = "photos.getById?photos=" + paramsString;
			request.CallBackFunction = (vkRequest) => {
				waitCallback.Continue();
			};
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Call(request);
			yield return waitCallback;

			if (request.error != null) {
				state.error = "Receiving VK photos details failed: ".Plus(request.error.error_msg);
				state.Complete();
				yield break;
			}

			JObject data = JObject.Parse(request.response);
			JToken response;
			if ((data == null) || !data.TryGetValue("response", out response)) {
				UnityEngine.Debug.LogError("Vkontakte: failed to parse photos by id json: missing response node");
				state.OnFailed("Failed to parse json");
				state.Complete();
				yield break;
			}

			List<Photo> photos = new List<Photo>();
			// Unlike the album and photo list calls, this response node is the array itself rather
			// than an "items" child.
			List<VkontaktePhoto> vkPhotos = response.ToObject<List<VkontaktePhoto>>();
			foreach (var vkPhoto in vkPhotos) {
				photos.Add(new Photo(vkPhoto));
			}
			state.result = photos;
			state.Complete();
		}

		/// <summary>
		/// Reads the logged-in user's profile and stores it as meUser together with the plugin's
		/// current access token. The later requests that use meUser.socialId depend on this.
		/// </summary>
		private IEnumerator RequestMeUser(ProgressState state) {
			WaitCallback sync = new WaitCallback();
			
			com.playGenesis.VkUnityPlugin.VKRequest request = new com.playGenesis.VkUnityPlugin.VKRequest();
			// The requested fields match the ones parsed below, and any field that is absent keeps
			// its empty or zero default.
			request.url = "users.get?fields=photo_max_orig,sex,bdate";
			request.CallBackFunction = (vkRequest) => {
				sync.Continue();
			};
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Call(request);
			
			yield return sync;
			
			if (request.error != null) {
				state.error = "Receiving VK Me profile failed:".Plus(request.error.error_msg);
				state.Complete();
				yield break;
			}

			JObject data = JObject.Parse(request.response);
			JToken response;
			if ((data == null) || !data.TryGetValue("response", out response)) {
				UnityEngine.Debug.LogError("Vkontakte: failed to parse me user json: missing response node");
				state.OnFailed("Failed to parse json");
				yield break;
			}

			JArray meUsers = response as JArray;
			if (meUsers == null) {
				UnityEngine.Debug.LogError("Vkontakte: failed to parse me user json: response node isn't array");
				state.OnFailed("Failed to parse json");
				yield break;
			}

			// Only the first array element is read as the own user.
			JToken userData = meUsers[0];
			string id = string.Empty;
			if (userData["id"] != null) {
				id = (string) userData["id"].ToObject<string>();
			}
			string firstName = string.Empty;
			if (userData["first_name"] != null) {
				firstName = userData["first_name"].ToObject<string>();
			}
			string surName = string.Empty;
			if (userData["last_name"] != null) {
				surName = userData["last_name"].ToObject<string>();
			}
			Gender sex = Gender.Unknown;
			if (userData["sex"] != null) {
				sex = ConvertGenderId(userData["sex"].ToObject<int>());
			}
			int age = 0;
			if (userData["bdate"] != null) {
				age = GetAge(userData["bdate"].ToObject<string>());
			}
			string avatarUrl = string.Empty;
			if (userData["photo_max_orig"] != null) {
				avatarUrl = userData["photo_max_orig"].ToObject<string>();
			}
			meUser = new MeUser(id, com.playGenesis.VkUnityPlugin.VkApi.CurrentToken.access_token,
								firstName, surName, sex, age, avatarUrl);
			state.Complete();
		}

		/// <summary>
		/// Loads the friend list of meUser into friends, parsing each item the same way as the own
		/// profile.
		/// </summary>
		private IEnumerator RequestFriends(ProgressState state) {
			WaitCallback sync = new WaitCallback();
			
			com.playGenesis.VkUnityPlugin.VKRequest request = new com.playGenesis.VkUnityPlugin.VKRequest();
			request.url = "friends.get?user_id=" + meUser.socialId + "&fields=sex,bdate,photo_max_orig";
			request.CallBackFunction = (vkRequest) => {
				sync.Continue();
			};
			com.playGenesis.VkUnityPlugin.VkApi.VkApiInstance.Call(request);
			
			yield return sync;
			
			if (request.error != null) {
				state.error = "Receiving VK friend failed:".Plus(request.error.error_msg);
				state.Complete();
				yield break;
			}

			JObject data = JObject.Parse(request.response);
			JToken response;
			if ((data == null) || !data.TryGetValue("response", out response)) {
				UnityEngine.Debug.LogError("Vkontakte: failed to parse friends json: missing response node");
				state.OnFailed("Failed to parse json");
				yield break;
			}

			JToken responseItems = response["items"];
			if (responseItems == null) {
				UnityEngine.Debug.LogError("Vkontakte: failed to parse friends json: missing items node in response");
				state.OnFailed("Failed to parse json");
				yield break;
			}

			// A new list replaces friends on each call, so repeated calls do not accumulate
			// duplicates.
			friends = new List<User>();
			JToken responseData = responseItems;
			foreach (var item in responseData) {
				string id = string.Empty;
				if (item["id"] != null) {
					id = item["id"].ToObject<string>();
				}
				string firstName = string.Empty;
				if (item["first_name"] != null) {
					firstName = item["first_name"].ToObject<string>();
				}
				string surName = string.Empty;
				if (item["last_name"] != null) {
					surName = item["last_name"].ToObject<string>();
				}
				Gender sex = Gender.Unknown;
				if (item["sex"] != null) {
					sex = ConvertGenderId(item["sex"].ToObject<int>());
				}
				int age = 0;
				if (item["bdate"] != null) { 
					age = GetAge(item["bdate"].ToObject<string>());
				}
				string avatarUrl = string.Empty;
				if (item["photo_max_orig"] != null) {
					avatarUrl = item["photo_max_orig"].ToObject<string>();
				}
				User user = new User(id, firstName, surName, sex, age, avatarUrl);
				friends.Add(user);
			}
			state.Complete();
		}
		
		/// <summary>
		/// Maps the VK sex code: 1 is Female, 2 is Male, and any other value, 0 included, is
		/// Unknown.
		/// </summary>
		private Gender ConvertGenderId(int id) {
			switch (id) {
			case 1: return Gender.Female;
			case 2: return Gender.Male;
			default: return Gender.Unknown;
			}
		}

		/// <summary>
		/// Parses a day.month.year birth date into whole years. "15.6.2000" gives
		/// DateTime(2000,6,15), and the elapsed span added to 1/1/0001 yields a Year one above the
		/// age. A date without a year, such as "15.6", has fewer than three parts and returns 0,
		/// and a non-numeric part makes Convert.ToInt32 throw.
		/// </summary>
		private int GetAge(string birthDateFormat) {
			if (string.IsNullOrEmpty(birthDateFormat)) {
				return 0;
			}

			string[] numbers = birthDateFormat.Split('.');
			if (numbers.Length < 3) {
				return 0;
			}

			DateTime birthDate = new DateTime(Convert.ToInt32(numbers[2]), Convert.ToInt32(numbers[1]), Convert.ToInt32(numbers[0]));
			TimeSpan ageTimeSpan = DateTime.Now - birthDate;
			return (new DateTime(1, 1, 1) + ageTimeSpan).Year - 1;
		}
	}
}
