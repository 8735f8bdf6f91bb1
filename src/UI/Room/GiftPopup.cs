/*
 * Shows a timed notice that another player sent the local player a gift, with the sender's avatar
 * and name, the gift image and a localized line holding the count. Pressing the gift hands the
 * sender and the "fromNotification" place tag to the caller's callback, raises the popup in the UI
 * order and subscribes to the gift shop's hide event. When that shop hides, the popup hides and is
 * pulled back. The visible setter drops that subscription on every hide. The countdown is skipped
 * or stopped while the shop is open from this popup.
 */
using System;
using System.Collections;
using System.Text;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kiss.UI.Room
{
	public class GiftPopup : IHeaderPopup
	{
		[SerializeField]
		private PlayerAvatar _avatar;

		[SerializeField]
		private RemoteRawImage _gift;

		[SerializeField]
		private TextWithImages _name;

		[SerializeField]
		private Text _infoTxt;

		[SerializeField]
		private RectTransform _giftsShopPlaceholder;

		[SerializeField]
		private RectTransform _giftReceiver;

		private Action<Player.Profile, string> _onGiftPressed;
		private Player.Profile _senderProfile;

		private uint _giftCountSize = 21;
		private const string _giftCountColor = "#ed0c4e";

		private const string _thisPlaceFrom = "fromNotification";

		private const string _keyTxtGiftedM = "gift_popup_txt_gifted_male";
		private const string _keyTxtGiftedF = "gift_popup_txt_gifted_female";
		private const string _keyTxtPieces = "gift_popup_txt_pieces";

		public RectTransform giftsShopPlaceholder
		{
			get { return _giftsShopPlaceholder; }
		}

		public RectTransform giftReceiver
		{
			get { return _giftReceiver; }
		}

		/// <summary>
		/// Hiding runs OnHide before the flag changes, so the subscription made in OnGiftPressed is
		/// removed whenever the popup hides.
		/// </summary>
		protected override bool visible
		{
			get { return _visible; }
			set {
				if (value)
				{
					gameObject.SetActive(true);
				}
				else
				{
					OnHide();
				}
				_visible = value;
			}
		}

		public void Show(Player.Profile sender, uint giftId, uint giftCount, Action<Player.Profile, string> onGiftPressed, float time)
		{
			// A null sender leaves the popup as it was and does not show it.
			if (sender == null)
			{
				return;
			}
			visible = true;

			_senderProfile = sender;

			if (ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.blackList != null && ReadOnlySingletonMonoBehaviour<Stats.PlayerStats, Stats.PlayerStatsReadOnly>.readOnly.blackList.IsPlayerInBlackList(sender.userId))  
			{
				_avatar.Reset();
			}
			else
			{
				_avatar.LoadAvatar(sender.photo);
			}
			_name.textWithImages = sender.GetNameWithIcons(IconSize.Small);
			string key = string.Empty;
			if (_senderProfile.gender == Gender.Female)
			{
				key = _keyTxtGiftedF;
			}
			else if (_senderProfile.gender == Gender.Male)
			{
				key = _keyTxtGiftedM;
			}
			// With the fallback strings and a count of 3, this reads "sent you" followed by a bold
			// "3 pc" in rich text color and size tags. Placeholders 3 and 4 supply the color and
			// the size of 21.
			_infoTxt.text = string.Format("{0} <color={3}><size={4}><b>{1} {2}</b></size></color>", 
				Utils.LocalizationData.instance.GetString(key, "sent you"),
				giftCount,
				Utils.LocalizationData.instance.GetString(_keyTxtPieces, "pc"),
				_giftCountColor,
				_giftCountSize);
			
			_gift.Load(Config.Gift.GetUrl(giftId));

			_onGiftPressed = onGiftPressed;

			StopAllCoroutines();

			// The auto-hide timer runs only when the gift shop is not already open from this
			// notification. This way a refreshed popup stays up while the user picks a gift.
			if (!SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.isVisible ||
			    SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.placeFrom != _thisPlaceFrom)
			{
				StartCoroutine(TimerLoop(time));
			}
		}

		public void OnClosePressed()
		{
			StopAllCoroutines();

			// Only a shop opened from this popup is closed along with it; a shop opened elsewhere
			// stays open.
			if (SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.placeFrom == _thisPlaceFrom)
			{
				SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.Hide();
			}
			visible = false;
		}

		/// <summary>
		/// Dragging the popup closed ends it the same way as the close button.
		/// </summary>
		public override void OnCollapseEndDrag(PointerEventData eventData)
		{
			base.OnCollapseEndDrag(eventData);

			StopAllCoroutines();

			if (SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.placeFrom == _thisPlaceFrom)
			{
				SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.Hide();
			}
			visible = false;
		}

		public void OnGiftPressed()
		{
			if (_onGiftPressed != null)
			{
				_onGiftPressed(_senderProfile, _thisPlaceFrom);
				// Raised here and pulled back in OnHideGiftShop once the shop hides.
				SingletonMonoBehaviour<UIManager>.instance.BringUIToTop(gameObject, true);
				SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.view.onHide += OnHideGiftShop;
			}
			// The countdown stops even when no callback was given. The popup then stays until it
			// is closed or the shop hides.
			StopAllCoroutines();
		}

		/// <summary>
		/// Runs when the gift shop opened from here hides. It hides the popup and undoes the raise
		/// made in OnGiftPressed.
		/// </summary>
		private void OnHideGiftShop()
		{
			StopAllCoroutines();
			visible = false;
			SingletonMonoBehaviour<UIManager>.instance.PullUIBack(gameObject);
		}

		private IEnumerator TimerLoop(float time)
		{
			const float step = 0.2f;
			// Same 0.2 second countdown as the chat popup: zero or less hides the popup at once.
			while (time > 0)
			{
				time -= step;
				yield return new WaitForSeconds(step);
			}
			visible = false;
		}

		private void OnHide()
		{
			SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.view.onHide -= OnHideGiftShop;
		}
	}
}
