/*
 * Builds and manages one vertical gift list for the shop. InitializeData turns gift groups into a
 * flat list of optional group captions followed by rows of up to four gifts, leaving out groups
 * the player may not see. InitializeView then writes the multipliers, recipient count and press
 * callbacks into every row and hands the list to the vertical scroller. InitializeView reads the
 * data that InitializeData produced, so it must run second. The class also shows hint popups when
 * a caption's help button or a role-locked icon is pressed.
 */
using Kiss.Config;
using System;
using System.Collections.Generic;
using Kiss.Utils;
using Kiss.UI.Room;
using Kiss.Player;
using Kiss.Room;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Stats;
using System.Linq;
using Mellemex.Utils;
using Kiss.UI.Common;
using Gift = Kiss.Config.Gift;

namespace Kiss.UI.Shop
{
	public class GiftsScrollList : BaseListScroll<IScrollElementData>
	{
		/// <summary>
		/// Blocked groups: the clan group when not in a clan, and the VIP and role groups during
		/// the tutorial.
		/// </summary>
		private List<string> _blockedGiftsGroups = new List<string>();

		private PopupWithText _hint;

		public void Initialize(
			List<GiftGroup> giftsGroups, 
			AnimatedTabButton tabButton,
			float costMultiplier, 
			float tourPointsMultiplier, 
			float contestPointsMultiplier, 
			float clanPointsMultiplier, 
			int receiversCount,
			Action<GiftItemView> onGiftPressed,
			Action<GiftItemView> onGiftLongPressed,
			Action<GiftItemView> onVipGiftPressed,
			Action<GiftItemView> onVipGiftLongPressed,
			PopupWithText hint,
			bool isMyProfile = false)
		{
			InitializeData (giftsGroups, tabButton);
			InitializeView (costMultiplier, tourPointsMultiplier, contestPointsMultiplier, clanPointsMultiplier, receiversCount, onGiftPressed, onGiftLongPressed, onVipGiftPressed, onVipGiftLongPressed, hint, isMyProfile);
		}


		public void InitializeData(List<GiftGroup> giftsGroups, AnimatedTabButton tabButton)
		{
			this.tabButton = tabButton;
			
			SetAccessClanGifts (PlayerStats.readOnly.profile.isInClan);
			SetAccessVipGifts(!RoomState.readOnly.isTutorial);
			SetAccessRoleGifts(!RoomState.readOnly.isTutorial);
			var initiayList = new List<IScrollElementData>();

			foreach (var group in giftsGroups)
			{
				// Only this group's caption shows the help button.
				bool isAllowedHelpPressed = group.group == "event_actions_contest";
				if(_blockedGiftsGroups.Find(x => x == group.group) != null)
				{
					continue;
				}

				// Captions appear only when the list holds more than one group, so a single-group
				// tab shows rows alone.
				if (giftsGroups.Count > 1)
				{
					initiayList.Add(new GiftsGroupCaptionData()
						{ 
							text = group.name, 
							group = group.group, 
							isRoleHelp = isAllowedHelpPressed,
							onHelpBtnPressed = OnCaptionHelpBtnPressed
						});
				}


				// Gifts with id 372 are left out. The rest are cut into rows of four, so 10 gifts
				// give rows of 4, 4 and 2.
				var currentGifts = group.gifts.Where(x => x.giftId != 372).ToList();
				for (var ii = 0; ii < currentGifts.Count; ii += 4)
				{
					var gifts = new List<Gift>();
					for (var jj = 0; jj < 4; jj++)
					{
						if (ii + jj < currentGifts.Count)
						{
							gifts.Add(currentGifts[ii+jj]);
						}
					}

					initiayList.Add(new GiftsItemsLineData() { gifts = gifts, group = group.group });
				}
			}
			
			data = initiayList;
		}

		public void InitializeView(
			float costMultiplier, 
			float tourPointsMultiplier, 
			float contestPointsMultiplier, 
			float clanPointsMultiplier, 
			int receiversCount,
			Action<GiftItemView> onGiftPressed,
			Action<GiftItemView> onGiftLongPressed,
			Action<GiftItemView> onVipGiftPressed,
			Action<GiftItemView> onVipGiftLongPressed,
			PopupWithText hint,
			bool isMyProfile = false)
		{
			_hint = hint;

			foreach(var el in data)
			{
				if( el is GiftsItemsLineData)
				{
					var data = el as GiftsItemsLineData;
					// Rows of the VIP group get the VIP press handlers; all other rows get the
					// normal ones.
					var isVipGroup = data.group == "special_premium";
					data.onIconPressed = isVipGroup ? onVipGiftPressed : onGiftPressed;
					data.onIconLongPressed = isVipGroup ? onVipGiftLongPressed : onGiftLongPressed;
					// The blocker handler is always this list's own, so role-locked presses show
					// the role hint.
					data.onIconBlockerPressed = OnIconBlockerPressed;
					data.costMultiplier = costMultiplier;
					data.tourPointsMultiplier = tourPointsMultiplier;
					data.contestPointsMultiplier = contestPointsMultiplier;
					data.clanPointsMultiplier = clanPointsMultiplier;
					data.receiversCount = receiversCount;
					data.isMyStore = isMyProfile;
				}
			}
			verticalScroller.SetData(data); 
		}

		/// <summary>
		/// Every element is refreshed, captions too, but only row data gets a zero cost multiplier.
		/// </summary>
		public void SetCostsZero()
		{
			int index = 0;
			foreach(var el in verticalScroller.data)
			{
				if( el is GiftsItemsLineData)
				{
					var data = el as GiftsItemsLineData;
					data.costMultiplier = 0f;
				}
				
				verticalScroller.UpdateDataInWidget(index);
				index++;
			}	
		}

		/// <summary>
		/// Only row elements are refreshed; index still counts captions so it matches positions in
		/// the scroller data.
		/// </summary>
		public void SetReceiversCount(int count)
		{
			int index = 0;
			foreach(var el in verticalScroller.data)
			{
				if( el is GiftsItemsLineData)
				{
					var data = el as GiftsItemsLineData;
					data.receiversCount = count;
					verticalScroller.UpdateDataInWidget(index);
				}
				index ++;
			}
		}

		public GiftItemView GetElementById(int id)
		{
			// The gift index is split into row (id / 4) and slot (id % 4); null is returned when
			// that row's widget is not visible.
			var shiftedId = id / 4;
			var searchedView = verticalScroller.FindVisibleWidget(typeof(GiftsItemsLineView), shiftedId) as GiftsItemsLineView;
			return (searchedView != null) ? searchedView.GetIconById(id % 4) : null;
		}

		void SetAccessVipGifts(bool isAvailable)
		{
			SetAccessGifts ("special_premium", isAvailable);
		}

		void SetAccessRoleGifts(bool isAvailable)
		{
			SetAccessGifts ("event_actions_contest", isAvailable);
		}

		void SetAccessClanGifts(bool isAvailable)
		{
			SetAccessGifts ("clan_league", isAvailable);
		}

		/// <summary>
		/// Adds the group when it becomes unavailable and removes it when it becomes available
		/// again; the list never holds a group twice.
		/// </summary>
		void SetAccessGifts(string groupName, bool isAvailable)
		{
			if (!isAvailable && !_blockedGiftsGroups.Contains (groupName)) 
			{
				_blockedGiftsGroups.Add (groupName);
			} 
			else if(isAvailable && _blockedGiftsGroups.Contains (groupName))
			{
				_blockedGiftsGroups.Remove (groupName);
			}
		}

		private void OnCaptionHelpBtnPressed(RectTransform rect)
		{
			_hint.Show(rect.GetScreenRect(), LocalizationData.instance.GetString("unity_action_role_shop_help", "To unlock gifts of this category, get the corresponding role"), false, null);
		}

		/// <summary>
		/// The text depends on whether the player already has a role. With a role, only the
		/// required role's name is filled in. Without one, the action name and the action's limit
		/// are also filled in, as the count of actions needed.
		/// </summary>
		void OnIconBlockerPressed(GiftItemView gift, RectTransform rect)
		{
			string message;
			if (PlayerStats.readOnly.profile.actionState.isIHaveRole)
			{
				message = LocalizationData.instance.GetString("unity_action_role_shop_help_another_role", "This gift is only available to players with the role of \"{role}\". You can get it in the next round.").Replace ("{role}",SingletonMonoBehaviour<GameConfig>.instance.contestAction.GetRoleById(gift.gift.roleId).name);
			} 
			else
			{
				message = LocalizationData.instance.GetString("unity_action_role_shop_help_no_role", "This gift is only available to players with the role of \"{role}\". Do {count} actions \"{action}\" to get this role.")
					.Replace ("{role}",SingletonMonoBehaviour<GameConfig>.instance.contestAction.GetRoleById(gift.gift.roleId).name)
						.Replace("{action}", SingletonMonoBehaviour<GameConfig>.instance.contestAction.GetActionByRoleId(gift.gift.roleId).name)
							.Replace("{count}", SingletonMonoBehaviour<GameConfig>.instance.contestAction.GetActionByRoleId(gift.gift.roleId).limit.ToString());
			}
			// The hint is placed at the pressed icon's screen rect.
			_hint.Show(rect.GetScreenRect(), message, false, null);
		}
	}
}
