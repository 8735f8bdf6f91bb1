/*
 * Shows the in-room HUD for one selected player slot. It offers profile, gift, kick, save,
 * message, private and action buttons for other players, and an inventory button for the player's
 * own slot. Initialize binds all buttons once; Show and Hide then move the selection and its
 * isSelected flag between slots. Most presses are raised as events carrying the selected slot. The
 * gift button opens the shop through the RoomScreen, with the free gifts passed to Show when there
 * are any.
 */
using System;
using System.Collections.Generic;
using Kiss.ActionLeague;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
	public class SelectedUserHUD : MonoBehaviour
	{
		/// <summary>
		/// Origin tag passed to the gift shop for presses made in this HUD.
		/// </summary>
		private const string placeFrom = "fromRoomHud";

		[SerializeField]
		private TextWithImages _name;

		[SerializeField]
		private Button _profileButton;

		[SerializeField]
		private Button _giftButton;

		[SerializeField]
		private Button _kickButton;

		[SerializeField]
		private Button _kickSaveButton;

		[SerializeField]
		private Button _sendMsgButton;

		[SerializeField]
		private Button _privateButton;

		[SerializeField]
		private Button _inventoryButton;

		[SerializeField]
		private GameObject _actionPanel;

		[SerializeField]
		private Button _actionButton;

		[SerializeField]
		private ImageEx _actionIcon;

		[SerializeField]
		private Button _actionHintButton;

		[SerializeField]
		private QuickMessagesPanel _quickMessagesPanel;

		public event Action<PlayerSlot> onKickPressed;
		public event Action<PlayerSlot> onKickSavePressed;
		public event Action<PlayerSlot> onProfilePressed;
		public event Action<PlayerSlot> onSendMsgPressed;
		public event Action<PlayerSlot> onPrivatePressed;
		public event Action onInventoryPressed;
		public event Action<ulong> onActionPressed;
		public event Action<string, Rect> onActionHintPressed;
		public event Action<PlayerSlot, string> onQuickMessagePressed;

		private RoomScreen _viewModel;
		/// <summary>
		/// Free gift ids given to the latest Show. Null sends the gift button to the regular shop
		/// for this user.
		/// </summary>
		private List<uint> _freeGifts;

		public bool visible
		{
			// Requires both a selected slot and an active object, so Update methods can trust
			// selectedPlayerSlot whenever this is true.
			get { return selectedPlayerSlot != null && gameObject.activeSelf; }
		}

		public PlayerSlot selectedPlayerSlot { get; private set; }

		public Button profileButton
		{
			get { return _profileButton; }
		}

		public void Initialize(RoomScreen viewModel)
		{
			_viewModel = viewModel;
			// Each lambda reads its event field at click time, so handlers subscribed after
			// Initialize are still called. Bind replaces earlier listeners, so repeated calls do
			// not duplicate them.
			Bind(_profileButton, () => Dispatch(onProfilePressed));
			Bind(_kickButton, () => Dispatch(onKickPressed));
			Bind(_kickSaveButton, () => Dispatch(onKickSavePressed));
			Bind(_sendMsgButton, () => Dispatch(onSendMsgPressed));
			Bind(_privateButton, () => Dispatch(onPrivatePressed));
			Bind(_giftButton, OnGiftPressed);
			Bind(_inventoryButton, OnInventoryPressed);
			Bind(_actionButton, OnActionPressed);
			Bind(_actionHintButton, OnActionHintPressed);
			_quickMessagesPanel.Initialize(OnQuickMessagePressed);
		}

		public void Show(PlayerSlot slot, List<uint> freeGifts = null)
		{
			// A slot without a player or profile is ignored, and the HUD keeps its previous
			// selection.
			if (slot == null || slot.player == null || slot.player.profile == null)
			{
				return;
			}
			// Only a different slot is deselected, so showing the same slot again keeps it
			// selected.
			if (selectedPlayerSlot != null && selectedPlayerSlot != slot)
			{
				selectedPlayerSlot.isSelected = false;
			}
			selectedPlayerSlot = slot;
			selectedPlayerSlot.isSelected = true;
			_freeGifts = freeGifts;
			gameObject.SetActive(true);

			ProfileReadOnly profile = slot.player.profile;
			bool isMe = IsMe(profile);
			_name.textWithImages = profile.GetNameWithIcons();
			// Undoes any tutorial restriction left by the SetupTutorialStep methods before buttons
			// are shown or hidden.
			SetInteractable(true);
			// Actions aimed at another player are hidden for the player's own slot, where only the
			// inventory button appears.
			_giftButton.gameObject.SetActive(!isMe);
			_kickButton.gameObject.SetActive(!isMe);
			_kickSaveButton.gameObject.SetActive(!isMe);
			_sendMsgButton.gameObject.SetActive(!isMe);
			_privateButton.gameObject.SetActive(!isMe);
			_inventoryButton.gameObject.SetActive(isMe);
			_quickMessagesPanel.gameObject.SetActive(!isMe);
			_quickMessagesPanel.SetQuickMessageGender(profile.gender);
			// Both updates come after the selection and activation above, because they check
			// visible, which needs both.
			UpdateActionPanel();
			UpdateAction();
		}

		public void Hide()
		{
			if (selectedPlayerSlot != null)
			{
				selectedPlayerSlot.isSelected = false;
			}
			selectedPlayerSlot = null;
			_freeGifts = null;
			gameObject.SetActive(false);
		}

		public void UpdateActionPanel()
		{
			ProfileReadOnly me = PlayerStats.readOnly.profile;
			// The panel needs the player's own profile with an action state and a selected player
			// who is someone else. Because visible is checked first, selectedPlayerSlot is never
			// read while it is null.
			_actionPanel.SetActive(visible && me != null && me.actionState != null && !IsMe(selectedPlayerSlot.player.profile));
		}

		public void UpdateAction()
		{
			if (!visible || selectedPlayerSlot.player == null || selectedPlayerSlot.player.profile == null)
			{
				return;
			}
			ActionLeagueData actionState = selectedPlayerSlot.player.profile.actionState;
			// An icon appears only when the selected player has at least one overall action
			// counter.
			bool hasActions = actionState != null && actionState.overalActionCounters != null && actionState.overalActionCounters.Count > 0;
			_actionIcon.gameObject.SetActive(hasActions);
			if (hasActions)
			{
				_actionIcon.sprite = ActionLeagueController.instance.GetActionIcon(actionState);
			}
		}

		public void SetupTutorialStepProfile()
		{
			// The tutorial locks every HUD button and then unlocks only the step's target; the
			// next Show makes all of them interactable again.
			SetInteractable(false);
			_profileButton.interactable = true;
		}

		public void SetupTutorialStepGift()
		{
			SetInteractable(false);
			_giftButton.interactable = true;
		}

		private void SetInteractable(bool interactable)
		{
			// Covers the nine HUD buttons. The quick messages panel is not in this list, so
			// tutorials do not lock it.
			foreach (Button button in new[] { _profileButton, _giftButton, _kickButton, _kickSaveButton, _sendMsgButton, _privateButton, _inventoryButton, _actionButton, _actionHintButton })
			{
				button.interactable = interactable;
			}
		}

		private void OnGiftPressed()
		{
			if (selectedPlayerSlot == null)
			{
				return;
			}
			// A non-null free gift list, even an empty one, opens the free-gift shop instead of
			// the regular one.
			if (_freeGifts != null)
			{
				_viewModel.ShowGiftsAndCollectionsShopFreeGifts(selectedPlayerSlot.icon, _freeGifts, placeFrom);
			}
			else
			{
				_viewModel.ShowGiftsAndCollectionsShopForUser(selectedPlayerSlot.icon, placeFrom);
			}
		}

		private void OnInventoryPressed()
		{
			if (onInventoryPressed != null)
			{
				onInventoryPressed();
			}
		}

		private void OnActionPressed()
		{
			if (selectedPlayerSlot != null && onActionPressed != null)
			{
				// Sends the selected player's user id rather than the slot.
				onActionPressed(selectedPlayerSlot.player.profile.userId);
			}
		}

		private void OnActionHintPressed()
		{
			if (onActionHintPressed == null)
			{
				return;
			}
			// Converts the hint button's rect into ScreenRect space, so the hint can be placed
			// over that button.
			Rect rect = (_actionHintButton.transform as RectTransform).GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform);
			onActionHintPressed(LocalizationData.instance.GetString("action_league_hud_hint", "Make an action to this player to get league points"), rect);
		}

		private void OnQuickMessagePressed(string msgId)
		{
			if (selectedPlayerSlot != null && onQuickMessagePressed != null)
			{
				onQuickMessagePressed(selectedPlayerSlot, msgId);
			}
		}

		private void Dispatch(Action<PlayerSlot> handler)
		{
			// Nothing is raised without a selection or without subscribers.
			if (selectedPlayerSlot != null && handler != null)
			{
				handler(selectedPlayerSlot);
			}
		}

		private static void Bind(Button button, UnityEngine.Events.UnityAction action)
		{
			button.onClick.RemoveAllListeners();
			button.onClick.AddListener(action);
		}

		private static bool IsMe(ProfileReadOnly profile)
		{
			// Returns false when either profile is missing, so an unloaded own profile makes every
			// slot count as someone else.
			return PlayerStats.readOnly.profile != null && profile != null && profile.userId == PlayerStats.readOnly.profile.userId;
		}
	}
}
