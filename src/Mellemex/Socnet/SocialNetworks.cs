/*
 * Keeps one instance of each network implementation and at most one current network, and forwards
 * login, logout and photo loading to the current one. Logging in to another network first logs out
 * of the current one. It then stores the implementation's class name in PlayerPrefs, so
 * GetLastLoggedNetwork can map it back to a SocnetType later; logout clears that record. Photo
 * loading does nothing while no network is current, and meUser and friends read from the current
 * network, so a login must come first.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss;
using Odnoklassniki;
using Mellemex.Utils;
using UnityEngine;

namespace Mellemex.Socnet
{
    public class SocialNetwork : SingletonMonoBehaviour<SocialNetwork>
    {
        /// <summary>
        /// GetLastLoggedNetwork and LoginAsync search this list, so a network type missing from it
        /// can be neither logged into nor restored.
        /// </summary>
        List<ISocialNetworkImpl> _networks = new List<ISocialNetworkImpl>()
        {
            new VkontakteSocialNetwork(),
            new FacebookSocialNetwork(),
            new OdnoklassnikiSocialNetwork(),
            new GoogleSocialNetwork(),
            new MobileDeviceNetwork()
        };

        ISocialNetworkImpl _currentSocnet = null;

        /// <summary>
        /// Returns Disconnected when no network is current. During LoginAsync it already reports
        /// the new network, because _currentSocnet is set before that network's login runs.
        /// </summary>
        public SocnetType currentSocnet
        {
            get
            {
                if (_currentSocnet == null)
                    return SocnetType.Disconnected;

                return _currentSocnet.socnetType;
            }
        }

        /// <summary>
        /// Two-letter code for the current network, e.g. "ok" for Odnoklassniki. It is empty when
        /// no network is current or the type has no code.
        /// </summary>
        public string currentPlatformId
        {
            get
            {
                if (_currentSocnet == null)
                    return string.Empty;

                switch (_currentSocnet.socnetType)
                {
                    case SocnetType.VKontakte:
                        return "vk";
                    case SocnetType.Odnoklassninki:
                        return "ok";
                    case SocnetType.Facebook:
                        return "fb";
                    case SocnetType.Google:
                        return "gg";
                    case SocnetType.MobileDevice:
                        return "md";
                    default:
                        return string.Empty;
                }
            }
        }

        MeUser _meUserDbg = null;
        /// <summary>
        /// Requires _currentSocnet to be set, since this getter has no Disconnected fallback.
        /// </summary>
        public MeUser meUser
        {
            get
            {
                return _currentSocnet.meUser;
            }
        }

        List<User> _friendsDbg = null;
        public List<User> friends
        {
            get
            {
                return _currentSocnet.friends;
            }
        }

        /// <summary>
        /// While true, LoginAsync skips the network's own login and puts "test" into state.error
        /// instead.
        /// </summary>
        public bool testLoginFail = true;

        public SocialNetwork()
            : base()
        {
        }

        /// <summary>
        /// Runs every network's Initialize together as one ParallelTasks batch and gives that batch
        /// 0.7 of the state's progress.
        /// </summary>
        public IEnumerator Initialize(ProgressState state)
        {
            Debug.Log("Social networks: initializing...");
            var initializeSocnetsTask = new ParallelTasks(
                _networks.Select<ISocialNetworkImpl, AsyncTask>(x=> new FunctionalTask(x.Initialize)).ToList()
            );
            yield return state.SafeContinue(initializeSocnetsTask.ProcessTask(state.SubProgress(0.7f)));
            Debug.Log("Social networks: Initialized!");
        }

        /// <summary>
        /// The stored value is a class name; for example, "OdnoklassnikiSocialNetwork" maps back to
        /// SocnetType.Odnoklassninki. An empty or unknown value gives Disconnected.
        /// </summary>
        public SocnetType GetLastLoggedNetwork()
        {
            string lastLoggedSocnet = PlayerPrefs.GetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey);

            var socnetImpl = _networks.Find(x=>x.GetType().Name == lastLoggedSocnet);
            if (socnetImpl != null)
            {
                return socnetImpl.socnetType;
            }
            return SocnetType.Disconnected;
        }

        /// <summary>
        /// Choosing the network that is already current returns at once without touching state, and
        /// an unlisted type only logs an error. Otherwise it logs out of the old network and makes
        /// the new one current before that network's login runs. On success it stores the class
        /// name, meUser and friends. On failure or cancel it clears the current network again, so
        /// currentSocnet returns Disconnected.
        /// </summary>
        public IEnumerator LoginAsync(SocnetType socnetType, ProgressState state)
        {
            Debug.Log("Social networks: starting logging into " + socnetType.ToString() + "...");
            var newNetwork = _networks.Find(x => x.socnetType == socnetType);

            if (newNetwork == _currentSocnet)
                yield break;

            if (newNetwork == null)
            {
                Debug.LogError("Social network doesn't implemented: " + socnetType.ToString());
                yield break;
            }

            if (_currentSocnet != null)
                yield return state.SafeContinue(LogoutAsync(state));
            {
                _currentSocnet = newNetwork;

                if (testLoginFail)
                {
                    state.error = "test";
                }
                else
                {
                    yield return state.SafeContinue(_currentSocnet.LoginAsync(state));
                }
                if (!state.isFailed)
                {
                    PlayerPrefs.SetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey, _currentSocnet.GetType().Name);
                    _meUserDbg = _currentSocnet.meUser;
                    _friendsDbg = _currentSocnet.friends;
                }
                else
                {
                    if (state.isCanceled)
                    {
                        _currentSocnet = null;
                        Debug.Log("Social networks: canceled");
                        yield break;
                    }
                    else
                    {
                        _currentSocnet = null;
                        Debug.Log("Social networks: failed login: " + state.error);
                        yield break;
                    }
                }
            }
            Debug.Log("Social networks: logged in!");
        }

        /// <summary>
        /// Clears the PlayerPrefs record and the current network after the network's own logout, so
        /// GetLastLoggedNetwork then returns Disconnected.
        /// </summary>
        public IEnumerator LogoutAsync(ProgressState state)
        {
            if (_currentSocnet == null)
                yield break;

            Debug.Log("Social networks: logging out from " + _currentSocnet.socnetType.ToString() + "...");
            yield return state.SafeContinue(_currentSocnet.LogoutAsync(state));
            PlayerPrefs.SetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey, string.Empty);
            _currentSocnet = null;
            Debug.Log("Social networks: logged out!");
        }

        /// <summary>
        /// The current network fills state.result or state.error itself; with no current network,
        /// state is left untouched.
        /// </summary>
        public IEnumerator LoadPhotoAlbumsAsync(ProgressWithResultState<List<PhotoAlbum>> state)
        {
            if (_currentSocnet == null)
                yield break;

            Debug.Log("Social networks: getting photo albums from: " + _currentSocnet.socnetType + "...");
            yield return state.SafeContinue(_currentSocnet.LoadPhotoAlbumsAsync(state));

            Debug.Log("Social networks: got photo albums!");
        }

        /// <summary>
        /// Forwards in the same way as LoadPhotoAlbumsAsync, passing albumId through unchanged.
        /// </summary>
        public IEnumerator LoadPhotosInAlbumAsync(ProgressWithResultState<List<Photo>> state, string albumId)
        {
            if (_currentSocnet == null)
                yield break;

            Debug.Log("Social networks: getting photos from album album with id " + albumId + " from: " + _currentSocnet.socnetType + "...");
            yield return state.SafeContinue(_currentSocnet.LoadPhotosInAlbumAsync(state, albumId));

            Debug.Log("Social networks: got photos from album with id " + albumId + "!");
        }
    }

    /// <summary>
    /// Serializable user record. The parameterless constructor leaves every property at its
    /// default.
    /// </summary>
    [System.Serializable]
    public class User
    {
        public User() {}

        public User(string socialId, string name, string surname, Gender sex, int age, string avatarUrl)
        {
            this.socialId = socialId;
            this.name = name;
            this.surname = surname;
            this.sex = sex;
            this.age = age;
            this.avatarUrl = avatarUrl;
        }

        public string socialId { get; private set; }
        public string name { get; private set; }
        public string surname { get; private set; }
        /// <summary>
        /// Joins name and surname with one space. A null part counts as empty, so a missing name
        /// yields a leading space.
        /// </summary>
        public string fullName { get { return name + " " + surname; } }
        public Gender sex { get; private set; }
        public int age { get; private set; }

        public Texture2D avatar { get; private set; }
        public string avatarUrl { get; private set; }
    }
}
