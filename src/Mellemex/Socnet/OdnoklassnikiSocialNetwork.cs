/*
 * Connects the app to Odnoklassniki through the OK SDK. It initializes the SDK, logs in and then
 * fetches the current user, logs out, and loads photo albums and album photos, turning the JSON
 * replies into PhotoAlbum and Photo objects. Every SDK call except Logout reports back through a
 * callback. Each coroutine therefore creates a WaitCallback, lets the callback store the result in
 * locals and call Continue, and yields the WaitCallback before it reads those locals. Photo
 * loading reports failures by setting state.error and then calling Complete.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Odnoklassniki;
using Mellemex.Utils;

namespace Mellemex.Socnet
{
    public class OdnoklassnikiSocialNetwork : ISocialNetworkImpl
    {
        public OdnoklassnikiSocialNetwork() 
        {

        }
        
        /// <summary>
        /// Reads the SDK flag on each access, so it always reflects the SDK's current session
        /// rather than a cached value.
        /// </summary>
        public override bool isLogged { get { return OK.IsLoggedIn; } }
        public override SocnetType socnetType { get { return SocnetType.Odnoklassninki; } }

        /// <summary>
        /// The callback ignores initSuccess, so the coroutine resumes after a failed init just as
        /// after a successful one.
        /// </summary>
        public override IEnumerator Initialize(ProgressState state)
        {
            var waitInit = new WaitCallback();
            OK.Init(initSuccess => { waitInit.Continue(); });
            yield return waitInit;
        }
        /// <summary>
        /// Skips the SDK auth call when the SDK already has a session. Either way it then adds 0.3
        /// progress and spends a further 0.3 of sub-progress loading the current user into meUser.
        /// </summary>
        public override IEnumerator LoginAsync(ProgressState state)
        {
            if (!OK.IsLoggedIn)
            {

                var sync = new WaitCallback();
                OK.Auth(success =>
                    {
                        // OnFailed is called inside the callback before Continue, so the isFailed
                        // check after the yield sees it and skips the user request.
                        if (!success)
                        {
                            state.OnFailed("Failed to login to odnoklassniki");
                        }
                        sync.Continue();
                    }
                );
                yield return sync;
                if (state.isFailed)
                    yield break;
            }

            state.IncreaseProgress(0.3f);
            yield return state.SafeContinue(RequestMeUser(state.SubProgress(0.3f)));
        }
        public override IEnumerator LogoutAsync(ProgressState state)
        {
            // Logout is a plain call, so the state completes at once and the coroutine ends
            // without yielding.
            OK.Logout();
            state.Complete();
            yield break;
        }
        /// <summary>
        /// Sends one photos.getAlbums request and maps each entry of the albums node to a
        /// PhotoAlbum with its cover Photo. The SDK error is checked before the parsed JSON, so an
        /// error reply is reported even if its text also parsed.
        /// </summary>
        public override IEnumerator LoadPhotoAlbumsAsync(ProgressWithResultState<List<PhotoAlbum>> state)
        {
            var waitCallback = new WaitCallback();

            var parameters = new Dictionary<string, string>();
            // Requests the album fields read below plus photo size fields, which mostly match
            // OdnoklassnikiPhoto's properties, so main_photo can be deserialized straight into it.
            parameters.Add("fields", "album.aid, album.title, album.photos_count, album.main_photo, photo.id, photo.pic1024x768, photo.pic190x190, photo.pic50x50, photo.pic128x128, photo.pic320min, photo.pic640x480, photo.pic128max, photo.pic240min, photo.pic180min" );
            JObject data = null;
            string responseError = null;
            OK.API("photos.getAlbums", parameters, result =>
            {
                responseError = result.Error;
                // Text that is not a JSON object makes Parse throw; the catch leaves data null,
                // which becomes the "Failed to parse json" error below.
                try { data = JObject.Parse(result.Text); } catch (System.Exception) { data = null; }
                waitCallback.Continue();
            }, true);

            yield return waitCallback;

            if (!string.IsNullOrEmpty(responseError))
            {
                state.error = "Receiving OK user photo albums failed: " + responseError;
                state.Complete();
                yield break;
            }

            if (data == null)
            {
                state.error = "Failed to parse json";
                state.Complete();
                yield break;
            }

            JToken albumsResponse;
            if (!data.TryGetValue("albums", out albumsResponse))
            {
                UnityEngine.Debug.LogError("Odnoklassniki: failed to parse user photo albums json: missing albums node");
                state.error = "Failed to parse json";
                state.Complete();
                yield break;
            }

            var albums = new List<PhotoAlbum>();
            // Each field is optional: a missing aid or title becomes an empty string, and a
            // missing photos_count becomes 0. For example,
            // {"aid":"5","title":"Trip","photos_count":12} with no main_photo gives
            // PhotoAlbum("5", "Trip", 12, null) and a null coverPhoto.
            foreach (var albumEntry in albumsResponse)
            {
                string albumId = string.Empty;
                JToken idValue = albumEntry["aid"];
                if (idValue != null)
                    albumId = idValue.ToObject<string>();

                string albumTitle = string.Empty;
                JToken titleValue = albumEntry["title"];
                if (titleValue != null)
                    albumTitle = titleValue.ToObject<string>();

                uint photosCount = 0;
                JToken countValue = albumEntry["photos_count"];
                if (countValue != null)
                    photosCount = countValue.ToObject<uint>();

                Photo coverPhoto = null;
                JToken coverPhotoValue = albumEntry["main_photo"];
                if (coverPhotoValue != null)
                {
                    // Newtonsoft fills the private setters marked JsonProperty; the Photo
                    // constructor then keeps only the five sizes it maps.
                    OdnoklassnikiPhoto okPhoto = coverPhotoValue.ToObject<OdnoklassnikiPhoto>();
                    coverPhoto = new Photo(okPhoto);
                }

                // coverId stays null when there is no main_photo, which matches the null cover
                // passed to UpdateCoverPhoto.
                string coverPhotoId = null;
                if(coverPhoto != null)
                    coverPhotoId = coverPhoto.id;

                var photoAlbum = new PhotoAlbum(albumId, albumTitle, photosCount, coverPhotoId);
                photoAlbum.UpdateCoverPhoto(coverPhoto);
                albums.Add(photoAlbum);
            }

            state.result = albums;
            state.Complete();
        }
        /// <summary>
        /// Fetches photos for albumId with a single photos.getPhotos call. It checks results in the
        /// same order as LoadPhotoAlbumsAsync: SDK error first, then parse failure, then a missing
        /// photos node.
        /// </summary>
        public override IEnumerator LoadPhotosInAlbumAsync(ProgressWithResultState<List<Photo>> state, string albumId)
        {
            var waitCallback = new WaitCallback();

            var parameters = new Dictionary<string, string>();
            parameters.Add("fields", "photo.id, photo.pic1024x768, photo.pic190x190, photo.pic50x50, photo.pic128x128, photo.pic320min, photo.pic640x480, photo.pic128max, photo.pic240min, photo.pic180min");
            parameters.Add("aid", albumId);
            // Only one request is made, with count sent as the string "100".
            parameters.Add("count", 100.ToString());
            JObject data = null;
            string responseError = null;
            OK.API("photos.getPhotos", parameters, result =>
            {
                responseError = result.Error;
                try { data = JObject.Parse(result.Text); } catch (System.Exception) { data = null; }
                waitCallback.Continue();
            }, true);

            yield return waitCallback;

            if (!string.IsNullOrEmpty(responseError))
            {
                state.error = "Receiving OK photos from album with id " + albumId + " failed: " + responseError;
                state.Complete();
                yield break;
            }

            UnityEngine.Debug.Log("photos.getPhotos response data:\n" + data);

            if (data == null)
            {
                state.error = "Failed to parse json";
                state.Complete();
                yield break;
            }

            JToken photosResponse;
            if (!data.TryGetValue("photos", out photosResponse))
            {
                
                UnityEngine.Debug.LogError("Odnoklassniki: failed to parse photos from albums with id " + albumId + " json: missing photos node");
                state.error = "Failed to parse json";
                state.Complete();
                yield break;
            }

            // Deserializes the whole photos array at once, each element filling one
            // OdnoklassnikiPhoto through its JsonProperty setters.
            var okPhotos = photosResponse.ToObject<List<OdnoklassnikiPhoto>>();
            UnityEngine.Debug.Log("Ok photos count: " + okPhotos.Count);

            // Select is lazy, so Count() and ToList() each run the projection. The list stored in
            // state.result is the one built by ToList.
            var photos = okPhotos.Select(okPhoto => new Photo(okPhoto));
            UnityEngine.Debug.Log("Photos coiunt: " + photos.Count());

            state.result = photos.ToList();
            state.Complete();
        }

        /// <summary>
        /// Reads the logged-in user with an empty field list and builds meUser from it together
        /// with OK.AccessToken. Age is cast to int. The avatar is pic2, or pic1 when pic2 is null
        /// or empty.
        /// </summary>
        IEnumerator RequestMeUser(ProgressState state)
        {
            var sync = new WaitCallback();
            OKUserInfo okUserInfo = null;
            OK.GetCurrentUser(ui => {

                okUserInfo = ui;
                sync.Continue();
            }, new string[0]);
            yield return sync;
            meUser = new MeUser(
                okUserInfo.uid,
                OK.AccessToken,
                okUserInfo.firstName,
                okUserInfo.lastName,
                ConvertGenderName(okUserInfo.gender),
                (int)okUserInfo.age,
                !string.IsNullOrEmpty(okUserInfo.pic2) ? okUserInfo.pic2 : okUserInfo.pic1
                );
            state.Complete();
        }

        /// <summary>
        /// Copies an ArrayList into a string array by calling ToString on each element in order; an
        /// empty list gives an empty array.
        /// </summary>
        string[] ToStringArray(System.Collections.ArrayList arrayList) {
          string[] arr = new string[arrayList.Count];
          for (int i = 0; i < arrayList.Count; i++) {
            arr[i] = arrayList[i].ToString();
          }
          return arr;
        }

        /// <summary>
        /// Runs two requests in sequence: friends.get for the friend ids, then GetInfo for the
        /// listed fields of those ids. It fills friends with one User per returned entry.
        /// </summary>
        IEnumerator RequestFriends(ProgressState state)
        {
            var sync = new WaitCallback();
            string[] uids = null;
            OK.API("friends.get", response => {
                // A null Array is treated as an empty list, so uids ends up as an empty array
                // rather than null.
                var friends = response.Array ?? new System.Collections.ArrayList();
                uids = new string[friends.Count];
                for (int i = 0; i < friends.Count; i++) {
                  uids[i] = friends[i].ToString();
                }
                sync.Continue();
            });
            yield return sync;
            // Reset is called before the same WaitCallback is reused for the GetInfo request.
            sync.Reset();

            // With no friend ids, GetInfo is not called and friends keeps its previous value; the
            // state still completes.
            if (uids.Count() > 0) { 
                string[] fields = new []
                {
                  OKUserInfo.Field.pic_1,
                  OKUserInfo.Field.name,
                  OKUserInfo.Field.uid,
                  OKUserInfo.Field.first_name,
                  OKUserInfo.Field.last_name,
                  OKUserInfo.Field.gender,
                  OKUserInfo.Field.age
                };
                OKUserInfo[] friendsList = null;
                OK.GetInfo(response =>
                {
                    friendsList = response;
                    sync.Continue();
                }, uids, fields, false);
                yield return sync;
                friends = new List<User>();
                foreach (var friendInfo in friendsList)
                {
                    // Friends get pic1 as their avatar, while RequestMeUser prefers pic2.
                    friends.Add(new User(
                        friendInfo.uid,
                        friendInfo.firstName,
                        friendInfo.lastName,
                        ConvertGenderName(friendInfo.gender),
                        (int)friendInfo.age,
                        friendInfo.pic1
                        ));
                }
            }

            state.Complete();
        }

        /// <summary>
        /// Matches exact lowercase strings only. "female" and "male" map to their genders; any
        /// other value, including null or "Male", gives Gender.Unknown.
        /// </summary>
        Gender ConvertGenderName(string name)
        {
            switch (name)
            {
                case "female":
                    return Gender.Female;
                case "male":
                    return Gender.Male;
                default:
                    return Gender.Unknown;
            }
        }
    }
}
