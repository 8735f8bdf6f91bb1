/*
 * Shows the gift shop as tabs, one gift group per tab, with the groups chosen by the widget's
 * gender from the game config. The generic base class drives the tabs and scrolls; this class
 * supplies the group list, the tab captions, the per-scroll view settings and the blocked-group
 * list. After the tabs are built, SetReceiversCount and SetCostsZero rewrite the row data in the
 * current gender's scrolls and refresh each row widget. GetElementById finds an icon on screen by
 * its flat gift index.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Room;
using Kiss.UI.Common;
using Kiss.UI.Room;
using Kiss.Utils;
using Mellemex.Utils;
using System.Linq;
using Kiss.Stats;
using UnityEngine;

namespace Kiss.UI.Shop
{
	public class GiftsGroupWidgetParams : ShopWidgetParams
	{
		public float costMultiplier;
		public float tourPointsMultiplier;
		public float contestPointsMultiplier;
		public float clanPointsMultiplier;
		public int receiversCount;
		public PopupWithText hint;
		public bool isMyProfile;

		public Action<GiftItemView> onGiftPressed;
		public Action<GiftItemView> onGiftLongPressed;
		public Action<GiftItemView> onVipGiftPressed;
		public Action<GiftItemView> onVipGiftLongPressed;
	}

	public class GiftsGroupsWidget : ShopCategoryBaseWidget<GiftsScrollList, GiftsGroupWidgetParams, GiftGroup>
	{
		/// <summary>
		/// Groups the current player may not see, updated on each Initialize; a change sets
		/// _groupsChanged.
		/// </summary>
		List<string> _blockedGiftsGroups = new List<string>();

		/// <summary>
		/// Maps a group key to a text prefix that is put in front of that group's tab caption.
		/// </summary>
		Dictionary<string, string> _categoryImage = new Dictionary<string, string>();

		protected void Awake()
		{
			_categoryImage.Add ("clan_league", ":clanPoint:");
			_categoryImage.Add ("event_actions_contest", ":actionPoint:");
			_categoryImage.Add ("event_contest", ":contestPoint:");
		}

		public override void Initialize(ProfileReadOnly profile, GiftsGroupWidgetParams parameters)
		{
			// Access rules are refreshed before base.Initialize so that the groups-changed flag is
			// already set when the tabs are built.
			SetAccessClanGifts (PlayerStats.readOnly.profile.isInClan);
			SetAccessVipGifts(!RoomState.readOnly.isTutorial);
			base.Initialize (profile, parameters);
			// Keeps the tab strip at the same horizontal position as the main scroll.
			if (_tabsScroll.horizontalNormalizedPosition != scrollRect.horizontalNormalizedPosition) {
				_tabsScroll.horizontalNormalizedPosition = scrollRect.horizontalNormalizedPosition;
			}
		}

		protected override void InitializeCategoryScrollList(GiftsScrollList scroll, ProfileReadOnly profile, GiftsGroupWidgetParams parameters)
		{
			scroll.InitializeView(
				parameters.costMultiplier, 
				parameters.tourPointsMultiplier,
				parameters.contestPointsMultiplier,
				parameters.clanPointsMultiplier,
				parameters.receiversCount,
				parameters.onGiftPressed,
				parameters.onGiftLongPressed,
				parameters.onVipGiftPressed,
				parameters.onVipGiftLongPressed,
				parameters.hint, 
				parameters.isMyProfile);
		}

		protected override void InitGroupScroll(GiftsScrollList groupScroll, GiftGroup groupData, AnimatedTabButton groupTab)
		{
			if(_categoryImage.ContainsKey(groupData.group))
			{
				groupTab.caption = _categoryImage[groupData.group] + " " + groupData.name;
			}
			else
			{
				groupTab.caption = groupData.name;
			}
			groupScroll.InitializeData (new List<GiftGroup>() { groupData }, groupTab);
		}

		protected override List<GiftGroup> GetGroupsDataFromGameConfig()
		{
			// Returns null when the config has no groups for this gender; otherwise returns a new
			// list, so later changes to it leave the config's list untouched.
			GenderGiftGroupsConfig genderGifts = SingletonMonoBehaviour<GameConfig>.instance.gifts.groupsByGender.Find(x => x.gender == gender);
			if(genderGifts == null)
			{
				return null;
			}

			List<GiftGroup> tempGroup = new List<GiftGroup>();
			tempGroup.AddRange(genderGifts.groups);
			return tempGroup;
		}

		/// <summary>
		/// Only the current gender's scrolls are updated; index counts every element, captions
		/// included, so it matches the row's position in the scroller data.
		/// </summary>
		public void SetReceiversCount(int count)
		{
			foreach (var collections in _collectionsScrollsByGender)
			{
				if (collections.Key == gender)
				{
					foreach (var collection in collections.Value)
					{
						int index = 0;
						foreach (var element in collection.verticalScroller.data)
						{
							GiftsItemsLineData giftsItemsLineData = element as GiftsItemsLineData;
							if (giftsItemsLineData != null)
							{
								giftsItemsLineData.receiversCount = count;
								collection.verticalScroller.UpdateDataInWidget(index);
							}
							index++;
						}
					}
				}
			}
		}

		public void SetCostsZero()
		{
			foreach (var collections in _collectionsScrollsByGender)
			{
				if (collections.Key == gender)
				{
					foreach (var collection in collections.Value)
					{
						int index = 0;
						foreach (var element in collection.verticalScroller.data)
						{
							GiftsItemsLineData giftsItemsLineData = element as GiftsItemsLineData;
							if (giftsItemsLineData != null)
							{
								giftsItemsLineData.costMultiplier = 0f;
								collection.verticalScroller.UpdateDataInWidget(index);
							}
							index++;
						}
					}
				}
			}
		}

		public GiftItemView GetElementById(int id)
		{
			// Four gifts per row, so the id is split into row and slot: id 9 gives row 2, slot 1.
			// The first of the gender's scrolls that shows that row wins, and null is returned
			// when none does.
			var shiftedId = id / 4;

			List<GiftsScrollList> _scrolls = new List<GiftsScrollList>();
			_collectionsScrollsByGender.TryGetValue(gender, out _scrolls);
			foreach (var scroll in _scrolls)
			{
				var searchedView = scroll.verticalScroller.FindVisibleWidget(typeof(GiftsItemsLineView), shiftedId) as GiftsItemsLineView;
				if (searchedView != null)
				{
					return searchedView.GetIconById(id % 4);
				}
			}
			return null;
		}

		void SetAccessVipGifts(bool isAvailable)
		{
			SetAccessGifts ("special_premium", isAvailable);
		}

		void SetAccessClanGifts(bool isAvailable)
		{
			SetAccessGifts ("clan_league", isAvailable);
		}

		/// <summary>
		/// Adding or removing a group happens only when its state really changes, so repeated calls
		/// with the same value do not set _groupsChanged.
		/// </summary>
		void SetAccessGifts(string groupName, bool isAvailable)
		{
			if (!isAvailable && !_blockedGiftsGroups.Contains (groupName)) 
			{
				_blockedGiftsGroups.Add (groupName);
				_groupsChanged = true;
			} 
			else if(isAvailable && _blockedGiftsGroups.Contains (groupName))
			{
				_blockedGiftsGroups.Remove (groupName);
				_groupsChanged = true;
			}
		}
	}
}
