/*
 * Shows the newest gifts of a profile, up to _maxGifts, in reusable GiftItem rows. Rows are
 * created from the prefab only when needed and stay in _giftItems for later calls. The send-gift
 * button is hidden on the player's own profile, and a placeholder with localized text appears when
 * there are no gifts. Initialize must run before the button is pressed, because the press goes to
 * the stored ProfileScreen.
 */
using System.Collections.Generic;
using System.Linq;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.PlayerProfile
{
	public class ProfileGiftsWidget : MonoBehaviour
	{
		[SerializeField]
		private int _maxGifts = 8;

		[SerializeField]
		private Transform _giftsContainer;

		[SerializeField]
		private GiftItem _giftPrefab;

		[SerializeField]
		private EmptyListPlaceholder _emptyPlaceholder;

		[SerializeField]
		private Button _sendGiftButton;

		private readonly List<GiftItem> _giftItems = new List<GiftItem>();
		private ProfileScreen _viewModel;

		public void Initialize(ProfileScreen viewModel)
		{
			_viewModel = viewModel;
			// Clearing listeners first means repeated Initialize calls do not stack extra handlers
			// on the button.
			_sendGiftButton.onClick.RemoveAllListeners();
			_sendGiftButton.onClick.AddListener(OnSendGiftPressed);
		}

		public void SetProfile(ProfileReadOnly profile)
		{
			// This is false while the player's own profile is not loaded, so the send button then
			// shows on every profile.
			bool isMyProfile = PlayerStats.readOnly.profile != null && profile.userId == PlayerStats.readOnly.profile.userId;
			_sendGiftButton.gameObject.SetActive(!isMyProfile);

			// Newest gifts come first; with 12 gifts and _maxGifts 8, only the 8 most recent are
			// shown. A null list is treated as no gifts.
			List<GiftReadOnly> gifts = profile.gifts != null
				? profile.gifts.OrderByDescending(x => x.created).Take(_maxGifts).ToList()
				: new List<GiftReadOnly>();
			for (int i = 0; i < gifts.Count; i++)
			{
				// CreateGiftItem appends to _giftItems, and that happens only when i equals the
				// current count, so row i always matches gift i.
				GiftItem item = i < _giftItems.Count ? _giftItems[i] : CreateGiftItem();
				item.gameObject.SetActive(true);
				item.Initialize(gifts[i].giftId);
			}
			// Rows left over from a longer earlier list are cleared. With 8 rows and 3 gifts, rows
			// 3 to 7 are cleared.
			for (int i = gifts.Count; i < _giftItems.Count; i++)
			{
				_giftItems[i].Clear();
			}

			_emptyPlaceholder.gameObject.SetActive(gifts.Count == 0);
			if (gifts.Count == 0)
			{
				_emptyPlaceholder.SetupData(new EmptyListPlaceholderData
				{
					title = LocalizationData.instance.GetString("no_gifts", "No gifts yet"),
					details = isMyProfile
						? LocalizationData.instance.GetString("no_gifts_my_details", "Gifts you receive will be shown here")
						: LocalizationData.instance.GetString("no_gifts_details", "Be the first to send a gift")
				});
			}
		}

		private GiftItem CreateGiftItem()
		{
			GiftItem item = Instantiate(_giftPrefab, _giftsContainer);
			_giftItems.Add(item);
			return item;
		}

		private void OnSendGiftPressed()
		{
			_viewModel.ShowGiftsAndCollectionsShop("fromProfile");
		}
	}
}
