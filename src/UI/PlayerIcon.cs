/*
 * Shows a player's avatar photo with an equipped frame and hat, plus an optional gift image. The
 * frame and hat are each fetched as a remote asset bundle and instantiated under their own root.
 * An Initialize overload records the goods and gender; LoadFrame and LoadHat then clear old
 * children, look each good up in the config inventory and start a static, animated or debug
 * loading coroutine on CoroutinesHost. Loading only runs while the component is enabled and active
 * in the hierarchy, so OnEnable repeats it, and OnDisable stops the coroutines and destroys the
 * loaded children while keeping the goods. When built from a profile, the icon listens to that
 * profile's active frame and hat events and swaps the good when they fire.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Random = UnityEngine.Random;
using Resolution = Kiss.Utils.Resolution;

namespace Kiss.UI
{
	public class PlayerIcon : MonoBehaviour
	{
		[SerializeField]
		private PlayerAvatar _avatar;

		[SerializeField]
		private RectTransform _frameRoot;

		[SerializeField]
		private RectTransform _hatRoot;

		[SerializeField]
		private RectTransform _giftRoot;

		[SerializeField]
		private RemoteRawImage _staticGiftImage;

		public ProfileReadOnly profile { get; private set; }
		public RemoteRawImage staticGiftImage { get { return _staticGiftImage; } }
		public RectTransform hatRoot { get { return _hatRoot; } }

		/// <summary>
		/// Invoked when the next hat load finishes. Each hat loading coroutine moves it into
		/// _onCoroutineHatLoaded and clears it, so a handler fires for one load only and must be
		/// set again before the next.
		/// </summary>
		public Action onHatLoaded;

		public Texture avatarTexture
		{
			get { return _avatar.avatarTexture; }
		}

		/// <summary>
		/// Becomes true only after LoadAnimatedFrame has instantiated a prefab and found an
		/// Animator in it. A static frame, or an animated prefab without an Animator, leaves it
		/// false.
		/// </summary>
		public bool isAnimated
		{
			get { return _animatedFrameAnimator != null; }
		}

		/// <summary>
		/// Picks the "male" or "female" bundle variant for items whose splitSex is set; any value
		/// other than Male selects "female".
		/// </summary>
		private Gender _gender;
		private ExpiredGood _frameExpiredGood;
		private InventoryItem _profileFrameInventoryItem;
		private RectTransform _frameStatic;
		private RectTransform _frameAnimated;
		private Animator _animatedFrameAnimator;

		private ExpiredGood _hatExpiredGood;
		private InventoryItem _profileHatInventoryItem;
		private RectTransform _hatStatic;
		private RectTransform _hatAnimated;

		/// <summary>
		/// One-shot wait object set by SetHatLoadingHolder. The next hat change coroutine takes it,
		/// clears this field and yields on it before swapping the hat.
		/// </summary>
		private WaitCallback _hatLoadingHolder;
		private WaitCallback _coroutineHatLoadingHolder;
		/// <summary>
		/// Callback captured from onHatLoaded by the running hat coroutine. It is invoked when that
		/// load ends, when LoadHat cancels loads, or when a newer hat change replaces a pending
		/// one.
		/// </summary>
		private Action _onCoroutineHatLoaded;

		public PlayerAvatar avatar { get { return _avatar; } }

		/// <summary>
		/// Reports whether an animated frame container exists right now, not the last value
		/// assigned. The setter may be ignored by SetAnimationsEnabled, depending on config.
		/// </summary>
		public bool enableAnimations
		{
			get { return _frameAnimated != null; }
			set { SetAnimationsEnabled(value); }
		}

		private CanvasGroup _hatCanvasGroup;
		private CanvasGroup _frameCanvasGroup;
		private CanvasGroup _giftCanvasGroup;

		/// <summary>
		/// CanvasGroups are fetched once here. A root without one leaves its field null, and
		/// SetGoodsAlpha then skips that layer.
		/// </summary>
		private void Awake()
		{
			if (_hatRoot != null)
			{
				_hatCanvasGroup = _hatRoot.GetComponent<CanvasGroup>();
			}
			if (_frameRoot != null)
			{
				_frameCanvasGroup = _frameRoot.GetComponent<CanvasGroup>();
			}
			if (_giftRoot != null)
			{
				_giftCanvasGroup = _giftRoot.GetComponent<CanvasGroup>();
			}
		}

		/// <summary>
		/// Held for as long as the matching frame or hat is shown. LoadFrameObject and
		/// LoadHatObject fill them; Reset, OnDisable and the static-to-animated swap clear them.
		/// </summary>
		private RemoteAssetBundle.Reference _animatedFrameBundle;
		private RemoteAssetBundle.Reference _staticFrameBundle;
		private RemoteAssetBundle.Reference _animatedHatBundle;
		private RemoteAssetBundle.Reference _staticHatBundle;

		/// <summary>
		/// Frame and hat are read from the profile only when it is valid. An invalid profile still
		/// gets its photo shown, but with no goods.
		/// </summary>
		public void Initialize(ProfileReadOnly profile)
		{
			if (profile == null)
			{
				return;
			}

			ExpiredGood profileFrame = profile.isValid ? profile.GetActiveFrame() : null;
			ExpiredGood profileHat = profile.isValid ? profile.GetActiveHat() : null;

			Initialize(profile, profileFrame, profileHat);
		}

		/// <summary>
		/// Unsubscribing first stops the previous profile's events from reaching this icon before
		/// the new profile replaces it.
		/// </summary>
		public void Initialize(ProfileReadOnly profile, ExpiredGood frame, ExpiredGood hat , bool isGiftEnabled = true)
		{
			UnsubscribeFromActiveGoodsChanges();

			// Inside this branch the custom-animate flag is true, so the static gift image is
			// hidden and repositioned. The gift loading further down runs only when the flag is
			// false.
			if (_staticGiftImage != null && GameConfig.instance.giftCustomAnimateEnabled)
			{				
				_staticGiftImage.gameObject.SetActive(!GameConfig.instance.giftCustomAnimateEnabled);
				_staticGiftImage.rectTransform.anchoredPosition = new Vector2(50, 50);
			}
			this.profile = profile;

			if (profile != null)
			{
				_gender = profile.gender;

				SubscribeToActiveGoodsChanges();

				_frameExpiredGood = frame;
				_hatExpiredGood = hat;

				LoadFrame();
				LoadHat();

				// A blacklisted user's photo is not loaded; the avatar is cleared instead. A null
				// blacklist counts as no one being blocked.
				if (ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList != null && ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.blackList.IsPlayerInBlackList(profile.userId))
				{
					_avatar.Reset();
				}
				else
				{
					_avatar.LoadAvatar(profile.photo);
				}

				// Only the first gift in the profile's list is shown, loaded from the URL the gift
				// config returns for its id.
				if (isGiftEnabled && profile.gifts != null && profile.gifts.Count > 0 && _staticGiftImage != null && GameConfig.instance.gifts != null && !GameConfig.instance.giftCustomAnimateEnabled)
				{
					string giftImageUrl = GameConfig.instance.gifts.GetGiftImageUrl(profile.gifts[0].giftId.ToString());
					_staticGiftImage.Load(giftImageUrl, 0.3f);
				}
			}
		}

		/// <summary>
		/// Builds the icon without a profile, so no change events are followed. Later frame or hat
		/// updates have to come through SetFrame or SetHat.
		/// </summary>
		public void Initialize(UserPhoto photo, Gender gender, ExpiredGood frame, ExpiredGood hat)
		{
			UnsubscribeFromActiveGoodsChanges();
			this.profile = null;

			_gender = gender;
			_frameExpiredGood = frame;
			_hatExpiredGood = hat;

			LoadFrame();
			LoadHat();

			_avatar.LoadAvatar(photo);
		}

		/// <summary>
		/// Does nothing while profile is null, so it has to run before profile is replaced or
		/// cleared in order to detach the handlers.
		/// </summary>
		public void UnsubscribeFromActiveGoodsChanges()
		{
			if (profile == null)
			{
				return;
			}

			profile.onActiveFrameChanged -= OnPlayerFrameChanged;
			profile.onActiveHatChanged -= OnPlayerHatChanged;
		}

		public void SetHatLoadingHolder(WaitCallback holder)
		{
			_hatLoadingHolder = holder;
		}

		/// <summary>
		/// Setting the current good again does nothing. Otherwise this detaches from profile
		/// events, so a frame set here is not overwritten by the profile's next active-frame
		/// change; OnPlayerFrameChanged reattaches after calling this.
		/// </summary>
		public void SetFrame(ExpiredGood good)
		{
			if (good.Equals(_frameExpiredGood))
				return;

			UnsubscribeFromActiveGoodsChanges();
			_frameExpiredGood = good;
			LoadFrame();
		}

		/// <summary>
		/// Follows the same pattern as SetFrame but compares with ==. The hat change coroutine
		/// resubscribes after calling this.
		/// </summary>
		public void SetHat(ExpiredGood good)
		{
			if (good == _hatExpiredGood)
				return;

			UnsubscribeFromActiveGoodsChanges();
			_hatExpiredGood = good;
			LoadHat();
		}

		/// <summary>
		/// Unlike OnDisable, this also drops the profile and the stored goods, so a later OnEnable
		/// loads nothing until Initialize runs again.
		/// </summary>
		public void Reset()
		{
			profile = null;
			_avatar.Reset();
			ResetLoading();

			foreach (Transform child in _frameRoot)
			{
				Destroy(child.gameObject);
			}
			_frameStatic = null;
			_frameAnimated = null;
			_animatedFrameAnimator = null;

			foreach (Transform child in _hatRoot)
			{
				Destroy(child.gameObject);
			}
			_hatStatic = null;
			_hatAnimated = null;

			_animatedFrameBundle = null;
			_staticFrameBundle = null;
			_animatedHatBundle = null;
			_staticHatBundle = null;

			_frameExpiredGood = null;
			_hatExpiredGood = null;
		}

		/// <summary>
		/// Handles to coroutines run by CoroutinesHost rather than this component. They are stopped
		/// explicitly in LoadFrame, LoadHat, OnDisable and ResetLoading.
		/// </summary>
		private Coroutine _staticFrameLoadingCoroutine;
		private Coroutine _animatedFrameLoadingCoroutine;

		private Coroutine _settingHatCoroutine;
		private Coroutine _staticHatLoadingCoroutine;
		private Coroutine _animatedHatLoadingCoroutine;

		/// <summary>
		/// Acts only when frames config exists and allowAllFramesAnimated is off; with that flag
		/// on, LoadFrame and LoadHat already pick animated versions. Enabling starts animated loads
		/// without a static preload, so the static frame and hat already shown stay beneath them.
		/// Disabling destroys only the animated containers.
		/// </summary>
		public void SetAnimationsEnabled(bool enabled)
		{
			if (GameConfig.instance.frames == null || GameConfig.instance.frames.allowAllFramesAnimated)
			{
				return;
			}

			if (enabled)
			{
				// Skips when an animated frame already exists or its load is still tracked, so
				// repeated calls do not stack copies.
				if (_frameAnimated == null && _animatedFrameLoadingCoroutine == null)
				{
					_animatedFrameLoadingCoroutine = CoroutinesHost.StartCoroutine(LoadAnimatedFrame(false));
				}

				if (_hatAnimated == null && _animatedHatLoadingCoroutine == null)
				{
					_animatedHatLoadingCoroutine = CoroutinesHost.StartCoroutine(LoadAnimatedHat(false));
				}
			}
			else
			{
				if (_frameAnimated != null)
				{
					Destroy(_frameAnimated.gameObject);
					_frameAnimated = null;
					_animatedFrameAnimator = null;
				}

				if (_hatAnimated != null)
				{
					Destroy(_hatAnimated.gameObject);
					_hatAnimated = null;
				}
			}
		}

		/// <summary>
		/// Has an effect only once an animated frame with an Animator is loaded; otherwise the call
		/// is ignored.
		/// </summary>
		public void PlaySpecialAnimation()
		{
			if (_animatedFrameAnimator != null)
			{
				_animatedFrameAnimator.SetTrigger("special");
			}
		}

		/// <summary>
		/// Fades the frame, hat and gift layers together. The avatar is not touched here.
		/// </summary>
		public void SetGoodsAlpha(float alpha)
		{
			if (_frameCanvasGroup != null)
			{
				_frameCanvasGroup.alpha = alpha;
			}
			if (_hatCanvasGroup != null)
			{
				_hatCanvasGroup.alpha = alpha;
			}
			if (_giftCanvasGroup != null)
			{
				_giftCanvasGroup.alpha = alpha;
			}
		}

		/// <summary>
		/// Loading is skipped while disabled, so goods set before activation are loaded here.
		/// </summary>
		private void OnEnable()
		{
			LoadFrame();
			LoadHat();
		}

		/// <summary>
		/// Keeps the profile, goods and inventory items, so OnEnable can rebuild the same frame and
		/// hat. Only the loaded objects and bundle references are dropped.
		/// </summary>
		private void OnDisable()
		{
			if (_staticFrameLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_staticFrameLoadingCoroutine);
			}
			if (_animatedFrameLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_animatedFrameLoadingCoroutine);
			}
			if (_staticHatLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_staticHatLoadingCoroutine);
			}
			if (_animatedHatLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_animatedHatLoadingCoroutine);
			}

			foreach (Transform child in _frameRoot)
			{
				Destroy(child.gameObject);
			}
			_frameStatic = null;
			_frameAnimated = null;
			_animatedFrameAnimator = null;

			foreach (Transform child in _hatRoot)
			{
				Destroy(child.gameObject);
			}
			_hatStatic = null;
			_hatAnimated = null;

			_animatedFrameBundle = null;
			_staticFrameBundle = null;
			_animatedHatBundle = null;
			_staticHatBundle = null;
		}

		private void OnDestroy()
		{
			UnsubscribeFromActiveGoodsChanges();
		}

		/// <summary>
		/// A change to no frame is ignored and the old frame stays. SetFrame detaches from the
		/// profile, so the subscription is restored right after it.
		/// </summary>
		private void OnPlayerFrameChanged()
		{
			if (profile == null || profile.GetActiveFrame() == null)
				return;

			SetFrame(profile.GetActiveFrame());
			SubscribeToActiveGoodsChanges();
		}

		/// <summary>
		/// A newer change cancels a pending one. Both callbacks fire so anything waiting on the old
		/// load is released, then a coroutine starts with the currently active hat.
		/// </summary>
		private void OnPlayerHatChanged()
		{
			if (profile == null)
				return;

			if (_settingHatCoroutine != null)
			{
				if(onHatLoaded != null) onHatLoaded();
				if(_onCoroutineHatLoaded != null) _onCoroutineHatLoaded();
				CoroutinesHost.StopCoroutine(_settingHatCoroutine);
				_settingHatCoroutine = null;
			}

			_settingHatCoroutine = CoroutinesHost.StartCoroutine(OnPlayerHatChangedCoroutine(profile.GetActiveHat()));
		}

		/// <summary>
		/// The holder is taken and cleared before waiting, so it delays only this one change. The
		/// hat is compared again after the wait because _hatExpiredGood may have changed meanwhile.
		/// </summary>
		private IEnumerator OnPlayerHatChangedCoroutine(ExpiredGood hat)
		{
			_coroutineHatLoadingHolder = _hatLoadingHolder;
			_hatLoadingHolder = null;

			if (_coroutineHatLoadingHolder != null)
			{
				yield return _coroutineHatLoadingHolder;
			}

			if (hat != _hatExpiredGood)
			{
				// Clears the old hat even when LoadHat, called inside SetHat, returns early
				// because the component is disabled.
				RemoveCurrentHat();
				SetHat(hat);
				SubscribeToActiveGoodsChanges();
			}
			_settingHatCoroutine = null;
		}

		/// <summary>
		/// Removing before adding keeps each handler registered at most once, however often this
		/// runs.
		/// </summary>
		private void SubscribeToActiveGoodsChanges()
		{
			if (profile != null)
			{
				profile.onActiveFrameChanged -= OnPlayerFrameChanged;
				profile.onActiveHatChanged -= OnPlayerHatChanged;

				profile.onActiveFrameChanged += OnPlayerFrameChanged;
				profile.onActiveHatChanged += OnPlayerHatChanged;
			}
		}

		private void RemoveCurrentHat()
		{
			foreach (Transform child in _hatRoot)
			{
				Destroy(child.gameObject);
			}
		}

		private IEnumerator LoadStaticFrame()
		{
			// With no inventory item or no good, the coroutine ends at once, and its handle is
			// cleared so a later load is not blocked.
			if (_profileFrameInventoryItem == null || _frameExpiredGood == null)
			{
				_staticFrameLoadingCoroutine = null;
				yield break;
			}

			string sex = "all";

			if (_profileFrameInventoryItem.splitSex)
			{
                sex = _gender == Gender.Male ? "male" : "female";
			}

			// Caps the level below the animated threshold so a static bundle is requested.
			// Example: level 5, minAvailableAnimatedLevel 3 and maxAvailableFramesLevel 10 give
			// min(5, 2, 10) = 2. Without frames config the level is at most 1.
			int frameLevel = (int)Mathf.Min(new float[]
                                            {
                                                _frameExpiredGood.level,
                                                GameConfig.instance.frames != null
                                                ? GameConfig.instance.frames.minAvailableAnimatedLevel - 1
                                                : 1,
                                                GameConfig.instance.frames != null
                                                ? GameConfig.instance.frames.maxAvailableFramesLevel
                                                : 1
                                            });

			// The container copies the root's size so the prefab lays out inside the frame area.
			GameObject staticFrameObj = new GameObject("Static", new System.Type[] {typeof (RectTransform)});
			staticFrameObj.transform.SetParent(_frameRoot, false);
			_frameStatic = staticFrameObj.transform as RectTransform;
			_frameStatic.sizeDelta = _frameRoot.sizeDelta;

            // Yielding the nested enumerator waits for the whole bundle download and instantiation
            // before the handle is cleared.
            yield return LoadFrameObject(_frameStatic, _frameExpiredGood.id, frameLevel, sex, _profileFrameInventoryItem.languages);

			_staticFrameLoadingCoroutine = null;
		}

		private void LoadFrame()
		{
			// Returns without touching the stored good, so OnEnable can load it later.
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return;
			}

			foreach (Transform child in _frameRoot)
			{
				Destroy(child.gameObject);
			}
			_frameStatic = null;
			_frameAnimated = null;
			_animatedFrameAnimator = null;

			// Stopping earlier loads keeps a slow old bundle from instantiating into the root
			// after a new good was chosen.
			if (_staticFrameLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_staticFrameLoadingCoroutine);
			}
			if (_animatedFrameLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_animatedFrameLoadingCoroutine);
			}

			if (_frameExpiredGood == null)
				return;

			if (GameConfig.instance.inventory == null)
			{
				Debug.LogError("GameConfig.instance.inventory is null in PlayerIcon.LoadFrame");
				return;
			}
			InventoryGroup inventoryGroup = GameConfig.instance.inventory.framesGroup;
			if (inventoryGroup == null)
			{
				Debug.LogError("Can't load frame: frames inventory group not found");
				return;
			}

			if (_frameExpiredGood != null && inventoryGroup.items != null && inventoryGroup.items.Count > 0)
			{
				// A missing item is logged and leaves the field null, so the started coroutine
				// then exits without creating anything.
				_profileFrameInventoryItem = inventoryGroup.items.Find(x => x.id == _frameExpiredGood.id);
				if (_profileFrameInventoryItem == null)
				{
					Debug.LogError("Can't load frame: can't find invetory item with id:" + _frameExpiredGood.id);
				}
			}
			else
			{
				_profileFrameInventoryItem = null;
			}

			// Without frames config nothing is loaded. Otherwise debug mode wins; then an animated
			// frame is used when all frames may animate and the level reaches the threshold; in
			// every other case a static frame is loaded.
			if (GameConfig.instance.frames != null)
			{
				if (GameConfig.instance.frames.debugFrames)
				{
					CoroutinesHost.StartCoroutine(LoadDebugFrame());
				}
				else if (GameConfig.instance.frames.allowAllFramesAnimated && _frameExpiredGood != null && (long)_frameExpiredGood.level >= GameConfig.instance.frames.minAvailableAnimatedLevel)
				{
					_animatedFrameLoadingCoroutine = CoroutinesHost.StartCoroutine(LoadAnimatedFrame(true));
				}
				else
				{
					_staticFrameLoadingCoroutine = CoroutinesHost.StartCoroutine(LoadStaticFrame());
				}
			}
		}

		/// <summary>
		/// With preloadStatic, the static frame is loaded first and stays visible until the
		/// animated one is in place, then it is destroyed.
		/// </summary>
		private IEnumerator LoadAnimatedFrame(bool preloadStatic)
		{
			if(preloadStatic)
				yield return LoadStaticFrame();

			if (_frameExpiredGood == null || _profileFrameInventoryItem == null)
			{
				_animatedFrameLoadingCoroutine = null;
				yield break;
			}
			// Below the animated threshold only the preloaded static frame, if any, remains.
			if ((long)_frameExpiredGood.level < GameConfig.instance.frames.minAvailableAnimatedLevel)
			{
				_animatedFrameLoadingCoroutine = null;
				yield break;
			}

			string sex = "all";
			if (_profileFrameInventoryItem.splitSex)
			{
				sex = _gender == Gender.Male ? "male" : "female";
			}

			// Example: level 12 with maxAvailableFramesLevel 10 requests level 10; level 4 stays
			// 4.
			var frameLevel = (int)Math.Min((long)_frameExpiredGood.level, GameConfig.instance.frames != null ? GameConfig.instance.frames.maxAvailableFramesLevel : 1);

			GameObject animatedFrameObj = new GameObject("Animated", new System.Type[] { typeof(RectTransform) });
			animatedFrameObj.transform.SetParent(_frameRoot, false);
			_frameAnimated = animatedFrameObj.transform as RectTransform;
			_frameAnimated.sizeDelta = _frameRoot.sizeDelta;
			
            yield return LoadFrameObject(_frameAnimated, _frameExpiredGood.id, frameLevel, sex, _profileFrameInventoryItem.languages);

			// Found after the prefab is instantiated; isAnimated and PlaySpecialAnimation depend
			// on it.
			_animatedFrameAnimator = _frameAnimated.GetComponentInChildren<Animator>();

			// Swaps only when this call itself preloaded the static frame, so a static frame
			// loaded by LoadFrame stays when animations are enabled later.
			if (preloadStatic && _frameStatic != null)
			{
				Destroy(_frameStatic.gameObject);
				_frameStatic = null;
				_staticFrameBundle = null;
				_staticFrameLoadingCoroutine = null;
			}

			_animatedFrameLoadingCoroutine = null;
		}

		/// <summary>
		/// Runs a single pass, since the loop breaks after the first load. It is not tracked by a
		/// coroutine handle, so the stop calls elsewhere do not reach it.
		/// </summary>
		private IEnumerator LoadDebugFrame()
		{
			while (true)
			{
				foreach (Transform frame in _frameRoot)
				{
					Destroy(frame.gameObject);
				}

				// Random.Range with int arguments excludes the upper bound, so ids run from 1 to
				// 100.
				string randomFrameId = Random.Range(1, 101).ToString();

				if (GameConfig.instance.inventory == null)
				{
					Debug.LogError(" GameConfig.instance.inventory in null in PlayerIcon.LoadDebugFrame");
                    yield break;
				}
				InventoryGroup inventoryGroup = GameConfig.instance.inventory.framesGroup;
				if (inventoryGroup == null)
				{
					Debug.LogError("Can't load frame: frames inventory group not found");
                    yield break;
				}

				if (inventoryGroup.items != null && inventoryGroup.items.Count > 0)
				{
					_profileFrameInventoryItem = inventoryGroup.items.Find(x => x.id == randomFrameId);
					if (_profileFrameInventoryItem == null)
					{
						Debug.LogError("Can't load frame: can't find invetory item with id:" + randomFrameId);
					}
				}

				string sex = "all";
				// A missing item falls back to the "all" variant and to no language list.
				if (_profileFrameInventoryItem != null && _profileFrameInventoryItem.splitSex)
				{
					sex = _gender == Gender.Male ? "male" : "female";
				}

				int frameLevel = 3;

				GameObject animatedFrameObj = new GameObject("Animated", new System.Type[] {typeof (RectTransform)});
                animatedFrameObj.transform.SetParent(_frameRoot, false);
				_frameAnimated = animatedFrameObj.transform as RectTransform;
				_frameAnimated.sizeDelta = _frameRoot.sizeDelta;

				yield return LoadFrameObject(_frameAnimated, randomFrameId, frameLevel, sex, _profileFrameInventoryItem != null ? _profileFrameInventoryItem.languages : null);

                break;
            }
		}

		/// <summary>
		/// Builds the bundle URL from the framesTemplate placeholders, downloads the bundle, then
		/// instantiates its FrameObject prefab under parent.
		/// </summary>
		private IEnumerator LoadFrameObject(RectTransform parent, string id, int level, string sex, List<string> availableLanguages)
		{
			if (GameConfig.instance.inventory == null)
			{
				Debug.LogError(" GameConfig.instance.inventory in null in PlayerIcon.LoadFrameObject");
				yield break;
			}
			InventoryGroup inventoryGroup = GameConfig.instance.inventory.framesGroup;
			if (inventoryGroup == null)
			{
				Debug.LogError("Can't load frame: frames inventory group not found");
				yield break;
			}

			string frameBundleUrl = GameConfig.instance.framesTemplate;
			// iPhone builds request PVRTC textures; every other platform requests ETC.
			frameBundleUrl = frameBundleUrl.Replace("{format}", (Application.platform == RuntimePlatform.IPhonePlayer ? "PVRTC" : "ETC"));
			frameBundleUrl = frameBundleUrl.Replace("{id}", id);
			frameBundleUrl = frameBundleUrl.Replace("{level-id}", level.ToString());
			frameBundleUrl = frameBundleUrl.Replace("{sex}", sex);

			// The language is the system language enum name. It is used only when the item lists
			// it; otherwise "en" is substituted.
			string appLanguage = Application.systemLanguage.ToString();
			if (availableLanguages != null && availableLanguages.Count > 0 && availableLanguages.Contains(appLanguage))
			{
				frameBundleUrl = frameBundleUrl.Replace("{language}", appLanguage);
			}
			else
			{
				frameBundleUrl = frameBundleUrl.Replace("{language}", "en");
			}

			string screenResolutionName = Resolution.currentName;
			frameBundleUrl = frameBundleUrl.Replace("{resolution}", screenResolutionName);

            RemoteAssetBundle.Reference bundleRef = RemoteAssetBundle.GetAssetBundle(frameBundleUrl, gameObject);

			// The reference is stored by level. LoadStaticFrame caps levels below the threshold,
			// so its bundle lands in _staticFrameBundle, while LoadAnimatedFrame's bundle lands in
			// _animatedFrameBundle.
			if (level < GameConfig.instance.frames.minAvailableAnimatedLevel)
			{
                _staticFrameBundle = bundleRef;
			}
			else
			{
                _animatedFrameBundle = bundleRef;
			}

			yield return bundleRef;

			// An error text or a missing bundle ends the load with a log, leaving the container
			// empty.
			if (string.IsNullOrEmpty(bundleRef.error) == false || bundleRef.bundle == null)
			{
				Debug.LogError("Can't load frame: failed to load from:" + frameBundleUrl + ", " + bundleRef.error);
				yield break;
			}

			AssetBundleRequest asyncOp = bundleRef.bundle.LoadAssetAsync("FrameObject.prefab");
			yield return asyncOp;

			GameObject frameObjectPrefab = asyncOp.asset as GameObject;
			// The container may have been destroyed while the bundle loaded; Unity's null check
			// then skips instantiation.
			if (parent != null)
			{
				Instantiate(frameObjectPrefab, parent);
			}
		}

		private IEnumerator LoadStaticHat()
		{
			// Takes ownership of the pending callback and clears the public field, so it fires
			// once, at the end of this load.
			_onCoroutineHatLoaded = onHatLoaded;
			onHatLoaded = null;

			if (_profileHatInventoryItem == null || _hatExpiredGood == null)
			{
				_staticHatLoadingCoroutine = null;
				yield break;
			}

			string sex = "all";
			if (_profileHatInventoryItem.splitSex)
			{
				sex = _gender == Gender.Male ? "male" : "female";
			}

			GameObject staticHatObj = new GameObject("Static", new System.Type[] { typeof(RectTransform) });
			staticHatObj.transform.SetParent(_hatRoot, false);
			_hatStatic = staticHatObj.transform as RectTransform;

			yield return LoadHatObject(_hatStatic, _hatExpiredGood.id, true, sex, _profileHatInventoryItem.languages);

			_staticHatLoadingCoroutine = null;

			if (_onCoroutineHatLoaded != null)
			{
				_onCoroutineHatLoaded();
			}
		}

		/// <summary>
		/// With preloadStatic, LoadStaticHat has already taken and fired onHatLoaded. By the time
		/// of the handover below, onHatLoaded is null unless it was set again, so the animated
		/// finish normally fires nothing.
		/// </summary>
		private IEnumerator LoadAnimatedHat(bool preloadStatic)
		{
			if (preloadStatic)
				yield return LoadStaticHat();
			
			
			_onCoroutineHatLoaded = onHatLoaded;
			onHatLoaded = null;

			if (_hatExpiredGood == null || _profileHatInventoryItem == null)
			{
				_animatedHatLoadingCoroutine = null;
				yield break;
			}

			string sex = "all";
			if (_profileHatInventoryItem.splitSex)
			{
				sex = _gender == Gender.Male ? "male" : "female";
			}

			GameObject animatedHatObj = new GameObject("Animated", new System.Type[] { typeof(RectTransform) });
			animatedHatObj.transform.SetParent(_hatRoot, false);
			_hatAnimated = animatedHatObj.transform as RectTransform;

			yield return LoadHatObject(_hatAnimated, _hatExpiredGood.id, false, sex, _profileHatInventoryItem.languages);

			// Replaces the preloaded static hat only after the animated hat exists, so the slot is
			// not left empty during the download.
			if (preloadStatic && _hatStatic != null)
			{
				Destroy(_hatStatic.gameObject);
				_hatStatic = null;
				_staticHatBundle = null;
				_staticHatLoadingCoroutine = null;
			}

			_animatedHatLoadingCoroutine = null;

			if (_onCoroutineHatLoaded != null)
			{
				_onCoroutineHatLoaded();
			}
		}

		/// <summary>
		/// Runs a single pass like LoadDebugFrame, picking an id from 1 to 21 because the upper
		/// bound is excluded.
		/// </summary>
		private IEnumerator LoadDebugHat()
		{
			while (true)
			{
				foreach (Transform hat in _hatRoot)
				{
					Destroy(hat.gameObject);
				}

				string randomHatId = Random.Range(1, 22).ToString();

				if (GameConfig.instance.inventory == null)
				{
					Debug.LogError(" GameConfig.instance.inventory in null in PlayerIcon.LoadDebugHat");
					yield break;
				}
				InventoryGroup inventoryGroup = GameConfig.instance.inventory.hatsGroup;
				if (inventoryGroup == null)
				{
					Debug.LogError("Can't load frame: frames inventory group not found");
					yield break;
				}

				if (inventoryGroup.items != null && inventoryGroup.items.Count > 0)
				{
					_profileHatInventoryItem = inventoryGroup.items.Find(x => x.id == randomHatId);
					if (_profileHatInventoryItem == null)
					{
						Debug.LogError("Can't load hat: can't find invetory item with id:" + randomHatId);
					}
				}

				string sex = "all";
				if (_profileHatInventoryItem != null && _profileHatInventoryItem.splitSex)
				{
					sex = _gender == Gender.Male ? "male" : "female";
				}

				GameObject animatedHatObj = new GameObject("Animated", new System.Type[] { typeof(RectTransform) });
				animatedHatObj.transform.SetParent(_hatRoot, false);
				_hatAnimated = animatedHatObj.transform as RectTransform;
                _hatAnimated.sizeDelta = new Vector2();

				yield return LoadHatObject(_hatAnimated, randomHatId, false, sex, _profileHatInventoryItem != null ? _profileHatInventoryItem.languages : null);

                break;
			}
		}

		/// <summary>
		/// Builds the URL from hatsTemplate, using {type} as "static" or "animated" instead of a
		/// level. It then downloads the bundle and instantiates its HatObject prefab under parent.
		/// </summary>
		private IEnumerator LoadHatObject(RectTransform parent, string id, bool isStatic, string sex, List<string> availableLanguages)
		{
			if (GameConfig.instance.inventory == null)
			{
				Debug.LogError(" GameConfig.instance.inventory in null in PlayerIcon.LoadHatObject");
				yield break;
			}
			InventoryGroup inventoryGroup = GameConfig.instance.inventory.hatsGroup;
			if (inventoryGroup == null)
			{
				Debug.LogError("Can't load hat: frames inventory group not found");
				yield break;
			}

			string hatBundleUrl = GameConfig.instance.hatsTemplate;
			hatBundleUrl = hatBundleUrl.Replace("{format}", (Application.platform == RuntimePlatform.IPhonePlayer ? "PVRTC" : "ETC"));
			hatBundleUrl = hatBundleUrl.Replace("{id}", id);
			hatBundleUrl = hatBundleUrl.Replace("{type}", isStatic ? "static" : "animated");
			hatBundleUrl = hatBundleUrl.Replace("{sex}", sex);

			string appLanguage = Application.systemLanguage.ToString();
			if (availableLanguages != null && availableLanguages.Count > 0 && availableLanguages.Contains(appLanguage))
			{
				hatBundleUrl = hatBundleUrl.Replace("{language}", appLanguage);
			}
			else
			{
				hatBundleUrl = hatBundleUrl.Replace("{language}", "en");
			}

			string screenResolutionName = Resolution.currentName;
			hatBundleUrl = hatBundleUrl.Replace("{resolution}", screenResolutionName);

            RemoteAssetBundle.Reference bundleRef = RemoteAssetBundle.GetAssetBundle(hatBundleUrl, gameObject);

            // The reference is kept in the field that matches the requested type, so the
            // static-to-animated swap clears only the static one.
            if (isStatic)
			{
                _staticHatBundle = bundleRef;
			}
			else
			{
				_animatedHatBundle = bundleRef;
			}

			yield return bundleRef;

			if (string.IsNullOrEmpty(bundleRef.error) == false || bundleRef.bundle == null)
			{
				Debug.LogError("Can't load hat: failed to load from:" + hatBundleUrl + ", " + bundleRef.error);
				yield break;
			}

			AssetBundleRequest asyncOp = bundleRef.bundle.LoadAssetAsync("HatObject.prefab");
			yield return asyncOp;

			GameObject hatObjectPrefab = asyncOp.asset as GameObject;
			if (parent != null)
			{
				GameObject hatGameObject = Instantiate(hatObjectPrefab, parent);
				RectTransform hatRectTransform = hatGameObject.transform as RectTransform;

			    // Prefabs whose rounded height is not recognised by IsModernHat are resized to a
			    // square from the current hat resolution divided by a density factor.
			    if (!Resolution.IsModernHat(Mathf.RoundToInt(hatRectTransform.rect.height)))
			    {
			        float divider;

			        switch (Resolution.currentBuildInName)
			        {
			            case "hdpi":
			                divider = 1;
			                break;
			            case "mdpi":
			                // Вычисляем коэффициент для низких разрешений
			                divider = 0.66f;
			                break;
			            case "xxhdpi":
			                divider = 2;
			                break;
			            default:
			                divider = 1;
			                break;
			        }

			        // Example: if CurrentHatResolution returns 200, xxhdpi gives 100 per side,
			        // hdpi and unlisted names give 200, and mdpi gives about 303.
			        float hatResolutionSize = Resolution.CurrentHatResolution() / divider;
			        hatRectTransform.sizeDelta = new Vector2(hatResolutionSize, hatResolutionSize);
			    }
			}
		}

		private void LoadHat()
		{
			if (!enabled || !gameObject.activeInHierarchy)
			{
				return;
			}

			// Children are destroyed before the guards below, so with no good or no config the hat
			// slot ends up empty.
			RemoveCurrentHat();

			_hatStatic = null;
			_hatAnimated = null;

			if (_staticHatLoadingCoroutine != null) CoroutinesHost.StopCoroutine(_staticHatLoadingCoroutine);
			if (_animatedHatLoadingCoroutine != null) CoroutinesHost.StopCoroutine(_animatedHatLoadingCoroutine);
			// Releases whoever waits on an interrupted load. The field is not cleared here; the
			// next hat coroutine overwrites it.
			if (_onCoroutineHatLoaded != null) _onCoroutineHatLoaded();

			if (_hatExpiredGood == null)
				return;

			if (GameConfig.instance.inventory == null)
			{
				Debug.LogError("GameConfig.instance.inventory is null in PlayerIcon.LoadHat");
				return;
			}
			InventoryGroup inventoryGroup = GameConfig.instance.inventory.hatsGroup;
			if (inventoryGroup == null)
			{
				Debug.LogError("Can't load hat: hats inventory group not found");
				return;
			}

			if (_hatExpiredGood != null && inventoryGroup.items != null && inventoryGroup.items.Count > 0)
			{
				_profileHatInventoryItem = inventoryGroup.items.Find(x => x.id == _hatExpiredGood.id);
				if (_profileHatInventoryItem == null)
				{
					Debug.LogError("Can't load hat: can't find invetory item with id:" + _hatExpiredGood.id);
				}
			}
			else
			{
				_profileHatInventoryItem = null;
			}

			// An animated hat needs the all-animated flag and an item with a positive idle
			// animation frame count. Otherwise a static hat is loaded, and without frames config
			// none is loaded.
			if (GameConfig.instance.frames != null)
			{
				if (GameConfig.instance.frames.debugFrames)
				{
					CoroutinesHost.StartCoroutine(LoadDebugHat());
				}
				else if (GameConfig.instance.frames.allowAllFramesAnimated && _profileHatInventoryItem != null && _profileHatInventoryItem.idleAnimationFramesCount > 0)
				{
					_animatedHatLoadingCoroutine = CoroutinesHost.StartCoroutine(LoadAnimatedHat(true));
				}
				else
				{
					_staticHatLoadingCoroutine = CoroutinesHost.StartCoroutine(LoadStaticHat());
				}
			}
		}

		/// <summary>
		/// Stops all four loads but leaves their handles and any objects already created in place.
		/// Reset calls this before destroying the children.
		/// </summary>
		public void ResetLoading()
		{
			if (_staticFrameLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_staticFrameLoadingCoroutine);
			}
			if (_animatedFrameLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_animatedFrameLoadingCoroutine);
			}
			if (_staticHatLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_staticHatLoadingCoroutine);
			}
			if (_animatedHatLoadingCoroutine != null)
			{
				CoroutinesHost.StopCoroutine(_animatedHatLoadingCoroutine);
			}
		}
	}
}
