/*
 * Drives one player's seat in the room view through Animator booleans (presence, kicked, chance,
 * selected, stuffVisible) and through crown, league cup, free gift and score badges. Initialize
 * sets the state for a seated player without a transition. OnUserEnter and OnUserExit play the
 * profile's room enter or exit effect, or a plain presence change, and chain each one on the
 * previous through _topEnterOrExitAnimCoroutine. MoveToAnswerPlace reparents the slot under an
 * answer place, and Update eases it between there and its seat over _moveAnswerTime while fading
 * goods and the cup. Effect prefabs are loaded once per id and type and cached in
 * _roomEffectsInstances.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.ActionItems;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Room;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
	[RequireComponent(typeof (Animator))]
	[RequireComponent(typeof (CanvasGroup))]
	[RequireComponent(typeof (PlayerIcon))]
	[RequireComponent(typeof (ActionAnimationReceiver))]
	public class PlayerSlot : ValidateMonoBehaviour
	{
		/// <summary>
		/// One cached effect: the loaded prefab reference, the spawned Animator, and the transform
		/// the avatar image moves under while the effect plays.
		/// </summary>
		[System.Serializable]
		public class RoomEffectInstance
		{
			public Animator animation;
			public Transform avatarHost;
			public RoomAvatarEffectsCache.AnimationPrefabReference prefabRef;
		}
		
		[SerializeField]
		private RoomScreenView _roomView;

		[SerializeField]
		private Text _chanceCaption;

		[SerializeField]
		private AnimationCurve _moveAnswerEaseFunc;

		[SerializeField]
		private float _moveAnswerTime = 1f;

		[SerializeField]
		private ImageEx _ghostEmpty;

		[SerializeField]
		private GameObject _freeGift;

		[SerializeField]
		private RectTransform _roomAnimationsContainer;

		[SerializeField]
		private GameObject _crownGo;

		[FormerlySerializedAs("_kingScores")]
		[SerializeField]
		private Text _kingScoresText;

		[SerializeField]
		private Text _KORscoresText;

		[SerializeField]
		private GameObject _KORscoresGo;

		[SerializeField]
		private Animator _crownAnimator;

		[SerializeField]
		private RemoteRawImage _cupImage;

		/// <summary>
		/// Gains one entry per distinct effect id and type played by this slot. Entries are reused,
		/// including failed loads, which then play with no animation.
		/// </summary>
		private List<RoomEffectInstance> _roomEffectsInstances = new List<RoomEffectInstance>();

		private bool _isSelected;
		private Animator _animator;
		private RectTransform _rectTransform;
		private ActionAnimationReceiver _actionAnimationReceiver;

		/// <summary>
		/// 0 at the seat and 1 at the answer place. Update moves it by 1/_moveAnswerTime per
		/// second.
		/// </summary>
		private float _moveToAnswerPlaceCoef;
		/// <summary>
		/// The negated offset of the slot in the answer place's space, taken right after
		/// reparenting.
		/// </summary>
		private Vector3 _answerPlacePosition;
		private PlayerAnswerPlace _answerPlace;
		private RectTransform _slotPlace;
		private PlayerIcon _playerIcon;

		/// <summary>
		/// Chance bonus in percent: 50 shows "x1.5", and 0 hides the badge in CheckChanceShowing.
		/// </summary>
		private int _incrementPercent;
		/// <summary>
		/// Handle of the last enter, exit or move effect started. Each new one waits for it, so
		/// effects on one slot play in order.
		/// </summary>
		private Coroutine _topEnterOrExitAnimCoroutine;

		public event System.Action onClicked;

		public int slotPosition
		{
			// -1 when no player is seated.
			get { return player != null ? player.position : -1; }
		}

		public PlayerReadOnly player { get; private set; }

		public Texture avatarTexture
		{
			get { return _playerIcon.avatarTexture; }
		}

		public PlayerIcon icon
		{
			get { return _playerIcon; }
		}

		public Rect freeGiftRect
		{
			// The free gift marker's rectangle, expressed relative to the shared screen rect.
			get { return _freeGift.GetComponent<RectTransform>().GetRelativeRect(SingletonMonoBehaviour<Mellemex.Utils.UI.ScreenRect>.instance.rectTransform); }
		}

		/// <summary>
		/// Selection also turns the icon's animations on, and deselection turns them off.
		/// </summary>
		public bool isSelected
		{
			get { return _isSelected; }
			set
			{
				_isSelected = value;
				_animator.SetBool("selected", value);
				_playerIcon.enableAnimations = value;
			}
		}

		/// <summary>
		/// Unlike ResetPosition, this also clears the kicked flag, the chance bonus and the icon.
		/// </summary>
		public void Reset()
		{
			isSelected = false;
			_answerPlace = null;
			transform.SetParent(_slotPlace);
			_rectTransform.anchoredPosition = Vector2.zero;
			// A zero coefficient with no answer place leaves Update nothing to animate, so the
			// slot snaps back to its seat.
			_moveToAnswerPlaceCoef = 0;
			icon.SetGoodsAlpha(1f);
			_animator.SetBool("kicked", false);
			ResetChance();
			_playerIcon.Reset();
		}

		/// <summary>
		/// Same as Reset, but keeps the kicked state, the chance badge and the icon contents.
		/// </summary>
		public void ResetPosition()
		{
			isSelected = false;
			_answerPlace = null;
			transform.SetParent(_slotPlace);
			_rectTransform.anchoredPosition = Vector2.zero;
			_moveToAnswerPlaceCoef = 0;
			icon.SetGoodsAlpha(1f);
		}

		public void Initialize(PlayerReadOnly player)
		{
			this.player = player;

			// A null player counts as not kicked.
			_animator.SetBool("kicked", player != null && player.kicked);

			CheckFreeGift();
			CheckChanceShowing();
			CheckCupIcon(true);
			
			// Only a valid profile makes the seat present; otherwise the empty ghost image shows.
			if (player != null && player.profile != null && player.profile.isValid)
			{
			    if (_ghostEmpty != null)
                    _ghostEmpty.enabled = false;
			    _animator.SetBool("presence", true);
			    _playerIcon.Initialize(player.profile);
			}
			else
			{
				if (_ghostEmpty != null)
					_ghostEmpty.enabled = true;
				_animator.SetBool("presence", false);
			}
		}

		/// <summary>
		/// Clears kicked for the newcomer, then starts the enter effect or plain entry, waiting on
		/// any animation still running on this slot.
		/// </summary>
		public void OnUserEnter(PlayerReadOnly player)
		{
			this.player = player;
			_animator.SetBool("kicked", false);

			if (player != null)
			{
				ActiveEffectReadOnly enterEffect = null;

				if (player.profile.activeEffects != null)
				{
					foreach (ActiveEffectReadOnly item in player.profile.activeEffects)
					{
						// The first RoomEnter effect in the profile's list is the one played.
						if (item.effectType  == Kiss.Effects.EffectType.RoomEnter) 
						{
							enterEffect = item;
							break;
						}
					}
				}
				if (enterEffect != null)
				{
					// Passing the previous handle makes this effect wait until the earlier enter,
					// exit or move coroutine finishes.
					_topEnterOrExitAnimCoroutine = CoroutinesHost.StartCoroutine(PlayRoomEffect(enterEffect.effectId, enterEffect.effectType, _topEnterOrExitAnimCoroutine));
				}
				else
				{
					_topEnterOrExitAnimCoroutine = CoroutinesHost.StartCoroutine(PlayRoomEnterWithoutEffect(_topEnterOrExitAnimCoroutine));
				}

				if (_ghostEmpty != null)
					_ghostEmpty.enabled = false;
				
				_playerIcon.Initialize(player.profile);
			}
			else
			{
				// A null player is handled as a departure.
				OnUserExit();
			}
			CheckCupIcon(true);
			CheckFreeGift();
		}

		public void OnUserExit()
		{
			if (_ghostEmpty != null)
				_ghostEmpty.enabled = true;
			// The exit effect is looked up from the leaving player's profile, so player is cleared
			// only at the end.
			UnsubscribeFromProfileEvents();
			ActiveEffectReadOnly enterEffect = null;
			if (player != null && player.profile != null && player.profile.activeEffects != null)
			{
				foreach (ActiveEffectReadOnly item in player.profile.activeEffects)
				{
					if (item.effectType  == Kiss.Effects.EffectType.RoomExit) 
					{
						enterEffect = item;
						break;
					}
				}
			}
			if (enterEffect != null)
			{
				_topEnterOrExitAnimCoroutine = CoroutinesHost.StartCoroutine(PlayRoomEffect(enterEffect.effectId, enterEffect.effectType, _topEnterOrExitAnimCoroutine));

			}
			else
			{
				_topEnterOrExitAnimCoroutine = CoroutinesHost.StartCoroutine(PlayRoomExitWithoutEffect(_topEnterOrExitAnimCoroutine));
			}
			player = null;
		}

		public void OnHide()
		{
			UnsubscribeFromProfileEvents();
		}

		private void UnsubscribeFromProfileEvents()
		{
			_playerIcon.UnsubscribeFromActiveGoodsChanges();
		}

		public void MoveToAnswerPlace(PlayerAnswerPlace place)
		{
			_answerPlace = place;
			place.SetupSlot(this);
			transform.SetParent(_answerPlace.slotPlace);
			// Read just after reparenting, while the slot still sits at its seat. Lerping from the
			// negation of this value to zero moves it from that spot onto the answer place.
			_answerPlacePosition = _rectTransform.anchoredPosition*-1;
			if (_actionAnimationReceiver != null)
			{
				// Action item animations stay paused while the slot is at the answer place and
				// resume in MoveBackFromAnswerPlace.
				_actionAnimationReceiver.PauseActionsItemsAnimations();
			}

			ActiveEffectReadOnly player_room_effect = null;
			if (player != null && player.isValid)
			{
				if (player.profile != null && player.profile.isValid)
				{
					if (player.profile.activeEffects != null)
					{
						foreach (ActiveEffectReadOnly item in player.profile.activeEffects)
						{
							if (item.effectType  == Kiss.Effects.EffectType.MoveToCenter) 
							{
								player_room_effect = item;
								break;
							}
						}
					}
				}
			}
			// Without a MoveToCenter effect, only the eased move in Update plays.
			if (player_room_effect != null)
			{
				_topEnterOrExitAnimCoroutine = CoroutinesHost.StartCoroutine(PlayRoomEffect(player_room_effect.effectId, player_room_effect.effectType, _topEnterOrExitAnimCoroutine));

			}

		}

		public void MoveBackFromAnswerPlace()
		{
			if (_answerPlace != null)
			{
				_answerPlace.PlayerBack();
			}
			// With no answer place, Update eases the slot back and reparents it to its seat once
			// the coefficient reaches zero.
			_answerPlace = null;
			if (_actionAnimationReceiver != null)
			{
				_actionAnimationReceiver.ContinueActionsAnimations();
			}
		}

		public void Kick()
		{
			_animator.SetBool("kicked", true);
		}

		public void SaveKick()
		{
			_animator.SetBool("kicked", false);
		}

		public void IncrementChance(int incrementPercent)
		{
			_incrementPercent = incrementPercent;
			_animator.SetBool("chance", true);
			// For 25 percent this gives 1 + 0.25 and the caption "x1.25". Dividing by 100d keeps
			// the fraction that integer division would drop.
			_chanceCaption.text = "x" + (1 + _incrementPercent/100d);
		}

		public void CheckChanceShowing()
		{
			// Reapplies the stored bonus, for example after Initialize. The caption is set even
			// when the badge stays hidden.
			_animator.SetBool("chance", _incrementPercent > 0);
			_chanceCaption.text = "x" + (1 + _incrementPercent/100d);
		}

		public void ResetChance()
		{
			_incrementPercent = 0;
			_animator.SetBool("chance", false);
		}

		public void CheckFreeGift()
		{
			// may be null because of types, instead use ReadOnlys
			if (player != null   &&   player.profile != null   &&   _freeGift != null)
				_freeGift.SetActive(player.profile.canReceiveFreeNewbieGift);
		}

		public void OnPressed()
		{
			if (onClicked != null)
				onClicked();
		}

		private void Awake()
		{
			_animator = GetComponent<Animator>();
			// The parent at Awake is remembered as the seat that Reset, ResetPosition and the
			// eased return reparent to.
			_slotPlace = transform.parent as RectTransform;
			_rectTransform = transform as RectTransform;
			_playerIcon = GetComponent<PlayerIcon>();
			_actionAnimationReceiver = GetComponent<ActionAnimationReceiver>();
		}

		private void Update()
		{
			UpdateMovingToAnswerPlaceAnimation();
		}

		private void OnEnable()
		{
			if (_actionAnimationReceiver != null)
			{
				_actionAnimationReceiver.PauseActionsItemsAnimations();
			}
		}

		/// <summary>
		/// Undoes any pause from OnEnable or MoveToAnswerPlace and drops queued actions, so a
		/// re-enabled slot starts from an empty queue.
		/// </summary>
		private void OnDisable()
		{
			if (_actionAnimationReceiver != null)
			{
				_actionAnimationReceiver.ContinueActionsAnimations();
				_actionAnimationReceiver.ResetActionQueue();
			}
		}

		private void CheckCupIcon(bool withLoad = false)
		{
			if (_cupImage != null)
			{
				if (player != null && player.profile != null)
				{
					// The cup shows only when the profile allows it and the league level is
					// nonzero. The image is fetched only when withLoad is true.
					_cupImage.gameObject.SetActive(player.profile.isCupShow && player.profile.leagueLevel != 0);
					if (player.profile.isCupShow && withLoad)
					{
						_cupImage.Load(SingletonMonoBehaviour<GameConfig>.instance.GetLeagueCupImageUrl(player.profile.leagueLevel));
					}
				}
				else
				{
					_cupImage.gameObject.SetActive(false);
				}
			}
		}

		#region animation
		private IEnumerator PlayRoomEnterWithoutEffect(Coroutine waitCoroutine = null)
		{
			if (waitCoroutine != null)
			{
				yield return waitCoroutine;
			}
			_animator.SetBool("presenceWithEffect", false);
			_animator.SetBool ("presence", true);
		}

		private IEnumerator PlayRoomExitWithoutEffect(Coroutine waitCoroutine = null)
		{
			if (waitCoroutine != null)
			{
				yield return waitCoroutine;
			}
			_animator.SetBool("presenceWithEffect", false);
			_animator.SetBool ("presence", false);
		}
			
		public IEnumerator PlayRoomEffect(int id, Kiss.Effects.EffectType type, Coroutine waitCoroutine = null)
		{
			// Looks up a cached instance by id and type. On a miss, it requests the prefab from
			// the cache and yields on the reference before checking it.
			var instance = _roomEffectsInstances.Find(x => x.prefabRef.id == id && x.prefabRef.type == type);
			if (instance == null)
			{
				instance = new RoomEffectInstance
				{
					prefabRef = SingletonMonoBehaviour<RoomAvatarEffectsCache>.instance.GetAnimationPrefab(id, type)
				};
				// Added before loading finishes, so a second call for the same effect meanwhile
				// finds this entry and skips both the request and the instantiation.
				_roomEffectsInstances.Add(instance);

				yield return instance.prefabRef;

				// A failed or unready load leaves animation and avatarHost null; the presence and
				// stuff timing below still runs.
				if (instance.prefabRef.isReady && !instance.prefabRef.isFailed)
				{
					var go = Instantiate(instance.prefabRef.prefab, _roomAnimationsContainer);

					instance.animation = go.GetComponent<Animator>();
					var rep = go.GetComponentInChildrenWithDisabled<RepeatGraphic>();
					if (rep != null)
					{
						instance.avatarHost = rep.transform;
					}

					//correct shader for using ui mask
					var uiParticles = go.GetComponentsInChildren<UiParticles.UiParticles>();
					foreach (var particle in uiParticles)
					{
						var shader = Shader.Find("Mobile/Particles/Alpha Blended");
						particle.material.shader = shader;
					}
				}
			}
			if (waitCoroutine != null)
			{
				yield return waitCoroutine;
			}
			if (instance.animation != null)
				instance.animation.gameObject.SetActive(true);
			// The avatar image moves under the effect's RepeatGraphic host for the duration. It is
			// then put back under the slot at the remembered sibling index.
			int lastSiblingIdx = 0;
			if (instance.avatarHost != null)
			{
				lastSiblingIdx = _playerIcon.avatar.rawImage.transform.GetSiblingIndex();
				_playerIcon.avatar.rawImage.transform.SetParent(instance.avatarHost, false);
			}
			// Timeline: stuff hides; RoomEnter turns presence on at the start; the effect plays
			// for roomAvatareEffectDuration; RoomExit turns presence off at that point. After
			// another 1.5 s, stuff shows again and the effect object hides.
			_animator.SetBool("stuffVisible", false);
			if (type == Kiss.Effects.EffectType.RoomEnter)
			{
				_animator.SetBool ("presence", true);
				_animator.SetBool ("presenceWithEffect", true);
			}
			if (instance.animation != null)
				instance.animation.SetTrigger("play");
			yield return new WaitForSeconds(SingletonMonoBehaviour<GameConfig>.instance.roomAvatareEffectDuration);
			if (type == Kiss.Effects.EffectType.RoomExit)
			{
				_animator.SetBool ("presence", false);
				_animator.SetBool ("presenceWithEffect", true);
			}
			yield return new WaitForSeconds(1.5f);
			_animator.SetBool("stuffVisible", true);
			if (instance.animation != null)
				instance.animation.gameObject.SetActive(false);
			if (instance.avatarHost != null)
			{
				_playerIcon.avatar.rawImage.transform.SetParent(this.transform, false);
				_playerIcon.avatar.rawImage.transform.SetSiblingIndex(lastSiblingIdx);
			}
		}

		/// <summary>
		/// Sets presence to its state before an effect: absent before an enter, present before an
		/// exit. MoveToCenter and other types leave it alone.
		/// </summary>
		public void SetEffectPreposition(Kiss.Effects.EffectType type)
		{
			switch (type)
			{
			case Kiss.Effects.EffectType.RoomEnter:
				_animator.SetBool ("presence", false);
				break;
			case Kiss.Effects.EffectType.RoomExit:
				_animator.SetBool ("presence", true);
				break;
			case Kiss.Effects.EffectType.MoveToCenter:
			default:
				break;
			}
		}

		#endregion

		public void Crown(int scores)
		{
			_crownGo.SetActive(true);
			_crownAnimator.SetBool("hide", false);
			_kingScoresText.text = ((ulong)scores).ToStringShort(0);

			// A crowned slot shows the king scores and hides the KOR scores badge.
			HideKORScores();
		}

		public void Depose()
		{
			if (_crownAnimator.gameObject.activeSelf)
				_crownAnimator.SetBool ("hide", true);
			// Invoke finds HideCrown by name, so renaming that method breaks this without an
			// error. The object hides 0.5 s after the hide animation starts.
			Invoke ("HideCrown", 0.5f);
		}

		private void HideCrown()
		{
			_crownGo.SetActive (false);
		}

		public void HideKORScores()
		{
			_KORscoresGo.SetActive(false);
		}

		public void SetKORScores(int scores)
		{
			_KORscoresGo.SetActive(true);
			_KORscoresText.text = ((ulong)scores).ToStringShort(0);
		}

		private void UpdateMovingToAnswerPlaceAnimation()
		{
			var anyChanges = false;

			if (_answerPlace)
			{
				if (_moveToAnswerPlaceCoef < 1f)
				{
					// With _moveAnswerTime 1 at 60 frames per second, this gains about 0.0167 a
					// frame and reaches 1 after about a second. Clamp01 keeps it in range.
					_moveToAnswerPlaceCoef = Mathf.Clamp01(_moveToAnswerPlaceCoef + 1/_moveAnswerTime * Time.deltaTime);
					anyChanges = true;
				}
			}
			else
			{
				// Below Epsilon the return counts as finished, and the slot stops being updated.
				if (_moveToAnswerPlaceCoef > Mathf.Epsilon)
				{
					_moveToAnswerPlaceCoef = Mathf.Clamp01(_moveToAnswerPlaceCoef - 1/_moveAnswerTime * Time.deltaTime);
					anyChanges = true;
				}
			}

			if (anyChanges)
			{
				var k = _moveAnswerEaseFunc.Evaluate(_moveToAnswerPlaceCoef);

				if (_answerPlace)
				{
					// Both branches lerp the same way. Direction comes from the coefficient rising
					// or falling, and the ease curve turns it into k to shape the speed.
					_rectTransform.anchoredPosition = Vector3.Lerp(_answerPlacePosition*-1, Vector3.zero, k);
				}
				else
				{
					_rectTransform.anchoredPosition = Vector3.Lerp(_answerPlacePosition*-1, Vector3.zero, k);
				}
				// Reparenting to the seat waits until the return has fully eased out.
				if (_answerPlace == null && _moveToAnswerPlaceCoef < Mathf.Epsilon)
				{
					transform.SetParent(_slotPlace);
				}

				// Goods and the cup fade out as the slot nears the answer place and fade back in
				// on the way back.
				icon.SetGoodsAlpha(1f - k);
				if (_cupImage != null)
				{
					_cupImage.rawImage.SetAlpha(1f - k);
				}
			}
		}
	}
}
