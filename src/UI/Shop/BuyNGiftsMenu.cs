/*
 * Offers a long-pressed gift in preset amounts, 5, 10 and 25 by default. Show works out the gift's
 * type, points and cost, hands them to one slot per amount, and hides slots that have no amount.
 * Pressing a slot hides the menu and raises onNGiftsPressed with the gift view and the chosen
 * amount.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using UnityEngine;

namespace Kiss.UI.Shop
{
	public class BuyNGiftsMenu : MonoBehaviour
	{
		[SerializeField]
		private List<NGiftsSlot> _slots = new List<NGiftsSlot>();

		[SerializeField]
		private List<uint> _giftsAmounts = new List<uint> { 5, 10, 25 };

		public event Action<GiftItemView, uint> onNGiftsPressed;

		/// <summary>
		/// Gift view of the current Show; Hide clears it, so a press after hiding raises nothing.
		/// </summary>
		private GiftItemView _itemView;

		public void Show(GiftItemView itemView, int receiversCount, float costMultiplier, float pointsMultiplier)
		{
			_itemView = itemView;
			Gift gift = itemView.gift;
			NGiftsSlot.GiftType giftType = GetGiftType(gift);
			// Clan gifts use clanPoints and role gifts use actionPoints, neither scaled. Other
			// gifts scale points by the multiplier and round, so 15 points at 2x give 30.
			ulong points = giftType == NGiftsSlot.GiftType.Clan ? gift.clanPoints
				: gift.roleId > 0 ? gift.actionPoints
				: (ulong)Mathf.RoundToInt(gift.points * pointsMultiplier);
			// A cost multiplier of 0, as set for free-cost mode, makes every slot cost 0.
			ulong cost = (ulong)Mathf.RoundToInt(gift.cost * costMultiplier);
			for (int i = 0; i < _slots.Count; i++)
			{
				// With 4 slots and 3 amounts, the fourth slot is hidden.
				bool used = i < _giftsAmounts.Count;
				_slots[i].gameObject.SetActive(used);
				if (!used)
				{
					continue;
				}
				// At least one receiver is passed, so a receiver count of 0 does not zero the slot
				// totals.
				_slots[i].Initialize(giftType, points, cost, Mathf.Max(1, receiversCount), _giftsAmounts[i]);
				_slots[i].onNGiftsPressed = OnSlotPressed;
			}
			gameObject.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
			_itemView = null;
		}

		private void OnSlotPressed(uint amount)
		{
			// The view is saved before Hide sets _itemView to null.
			GiftItemView itemView = _itemView;
			Hide();
			if (onNGiftsPressed != null && itemView != null)
			{
				onNGiftsPressed(itemView, amount);
			}
		}

		/// <summary>
		/// Clan takes priority over contest, and contest over role. Role ids 1 to 4 map to Role1 to
		/// Role4; 0 or anything above 4 counts as League.
		/// </summary>
		private static NGiftsSlot.GiftType GetGiftType(Gift gift)
		{
			if (gift.isClanGift)
			{
				return NGiftsSlot.GiftType.Clan;
			}
			if (gift.isContestGift)
			{
				return NGiftsSlot.GiftType.Event;
			}
			switch (gift.roleId)
			{
				case 1:
					return NGiftsSlot.GiftType.Role1;
				case 2:
					return NGiftsSlot.GiftType.Role2;
				case 3:
					return NGiftsSlot.GiftType.Role3;
				case 4:
					return NGiftsSlot.GiftType.Role4;
				default:
					return NGiftsSlot.GiftType.League;
			}
		}
	}
}
