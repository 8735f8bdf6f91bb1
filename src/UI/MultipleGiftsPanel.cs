/*
 * Shows a strip of room players for sending gifts to several people at once. There are three
 * scroll lists: all players, male players and female players. Initialize must run before Show,
 * because Show subscribes to the pager and to the shop view's hide event, and ResetPanel later
 * removes those subscriptions. Room enter and exit events add or remove widgets while the shop is
 * in multiple-gifts mode. Each of those events also asks the shop to refresh its profiles. Widgets
 * taken out of the lists are deactivated and kept in a shared pool, so they can be reused instead
 * of instantiated again.
 */
using System;
using System.Collections.Generic;
using Kiss.Config;
using Kiss.Player;
using Kiss.Room;
using Kiss.Stats;
using Kiss.UI.Shop;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI 
{
	public class MultipleGiftsPanel : IRoomEventsDelegateMonoBehaviour
	{
		[SerializeField] private HorizontalPager _horizontalPager;
		[SerializeField] private MultipleGiftsPanelWidget _playerWidget;
		/// <summary>
		/// Holds inactive widgets ready for reuse; GetWidget takes from the front and AddToPool
		/// appends to the end.
		/// </summary>
		[SerializeField] private List<MultipleGiftsPanelWidget> _playerWidgetPool;

		[Header("Parent scroll rects")]
		[SerializeField] private ScrollRectEx _allPlayersScroll;
		[SerializeField] private ScrollRectEx _malePlayersScroll;
		[SerializeField] private ScrollRectEx _femalePlayersScroll;

		public Gender selectedGender{ get; private set;}

		private GiftsAndCollectionsShop _shop;
		private GiftsAndCollectionsShopView _shopView;

		/// <summary>
		/// Each list holds widgets parented under the matching scroll content; a male or female
		/// player has one widget here and a second one in the gender list.
		/// </summary>
		private List<MultipleGiftsPanelWidget> _allWidgetsOnScene = new List<MultipleGiftsPanelWidget>();
		private List<MultipleGiftsPanelWidget> _maleWidgetsOnScene = new List<MultipleGiftsPanelWidget>();
		private List<MultipleGiftsPanelWidget> _femaleWidgetsOnScene = new List<MultipleGiftsPanelWidget>();

		/// <summary>
		/// Last gender passed to the shop, so a page change that keeps the same gender does not
		/// trigger another shop update.
		/// </summary>
		private Gender _lastList = Gender.Both;

		public void Initialize(GiftsAndCollectionsShop shop, GiftsAndCollectionsShopView shopView)
		{
			_shop = shop;
			_shopView = shopView;
			selectedGender = Gender.Both;
		}

		public void Show()
		{
			// Each player is filtered inside its own try block, so an exception for one player is
			// logged and the remaining players are still added.
			foreach (var player in RoomState.readOnly.players) 
			{
				try{
				if (player != null && player.isValid && player.profile != null && player.profile.isValid) 
				{
					// Skips blacklisted players (a null blacklist blocks nobody) and the local
					// player; nobody is added while the local profile is null.
					if (PlayerStats.readOnly.blackList == null || !PlayerStats.readOnly.blackList.IsPlayerInBlackList (player.profile.userId)) {
						if (PlayerStats.readOnly.profile != null && player.profile.userId != PlayerStats.readOnly.profile.userId) {
							AddWidgetInScrolles (player.position, player);
						}
					}
					}
				}
				catch (Exception ex) 
				{
					Debug.Log ("Multiple gifts panel exception: " + ex.ToString());
				}
			}

			// These handlers are removed in ResetPanel when the shop view hides, so each Show is
			// paired with one hide.
			_horizontalPager.onPageChanged += UpdateGenderList;
			_shopView.onHide += OnHide;
		}

		/// <summary>
		/// Page 0 selects both genders, page 1 male and page 2 female; any other page leaves the
		/// selection unchanged.
		/// </summary>
		public void UpdateGenderList(int page)
		{
			switch (page)
			{
				case 0:
					selectedGender = Gender.Both;
					break;
				case 1:
					selectedGender = Gender.Male;
					break;
				case 2:
					selectedGender = Gender.Female;
					break;
			}

			if(_lastList != selectedGender)
			{
				_lastList = selectedGender;
				_shop.UpdateGender(selectedGender);
			}
		}

		/// <summary>
		/// Looks only in the list of the currently selected gender and returns null when that
		/// profile has no widget there.
		/// </summary>
		public RectTransform GetAnimationTargetForProfile(ProfileReadOnly profile)
		{
			List<MultipleGiftsPanelWidget> listForUpdate;
			if(selectedGender == Gender.Male)
			{
				listForUpdate = _maleWidgetsOnScene;
			}
			else if(selectedGender == Gender.Female)
			{
				listForUpdate = _femaleWidgetsOnScene;
			}
			else
			{
				listForUpdate = _allWidgetsOnScene;
			}

			var widget = listForUpdate.Find(x => x.player.profile.userId == profile.userId);
			if(widget != null)
			{
				return widget.giftTarget;
			}

			return null;
		}

		private void OnHide()
		{
			ResetPanel();
		}

		/// <summary>
		/// Each loop returns the first widget to the pool by its seat position; AddToPool removes
		/// it, so the count falls until the list is empty.
		/// </summary>
		private void ResetPanel()
		{
			_horizontalPager.onPageChanged -= UpdateGenderList;
			_shopView.onHide -= OnHide;

			while(_allWidgetsOnScene.Count > 0)
			{
				AddToPool(_allWidgetsOnScene, _allWidgetsOnScene[0].position);
			}
			while(_maleWidgetsOnScene.Count > 0)
			{
				AddToPool(_maleWidgetsOnScene, _maleWidgetsOnScene[0].position);
			}
			while(_femaleWidgetsOnScene.Count > 0)
			{
				AddToPool(_femaleWidgetsOnScene, _femaleWidgetsOnScene[0].position);
			}
		}

		/// <summary>
		/// Every player gets a widget in the all-players list; only male or female players also get
		/// one in their gender list.
		/// </summary>
		private void AddWidgetInScrolles(int position, PlayerReadOnly player)
		{
			AddWidgetInScrolles(position, player, Gender.Both);

			if(player.profile.gender == Gender.Male)
			{
				AddWidgetInScrolles(position, player, Gender.Male);
			}
			else if(player.profile.gender == Gender.Female)
			{
				AddWidgetInScrolles(position, player, Gender.Female);
			}
		}

		private void AddWidgetInScrolles(int position, PlayerReadOnly player, Gender gender)
		{
			var widget = GetWidget();
			widget.Initialize(position, player);
			widget.gameObject.SetActive(true);
			
			if(gender == Gender.Both)
			{
				_allWidgetsOnScene.Add(widget);
				// The widget's parent is set after it is initialized; scale is then reset to one
				// so that the new parent does not leave it at an odd size.
				widget.transform.SetParent(_allPlayersScroll.content);
			}
			else if(player.profile.gender == Gender.Male)
			{
				_maleWidgetsOnScene.Add(widget);
				widget.transform.SetParent(_malePlayersScroll.content);
			}
			else if(player.profile.gender == Gender.Female)
			{
				_femaleWidgetsOnScene.Add(widget);
				widget.transform.SetParent(_femalePlayersScroll.content);
			}
			widget.transform.localScale = Vector3.one;
		}

		/// <summary>
		/// Finds the widget by seat position; a position that is not in the list is ignored, so
		/// callers may try all three lists.
		/// </summary>
		private void AddToPool(List<MultipleGiftsPanelWidget> from, int position)
		{
			var index = from.FindIndex(x => x.position == position);
			if(index != -1)
			{
				from[index].gameObject.SetActive(false);
				_playerWidgetPool.Add(from[index]);
				from.RemoveAt(index);
			}
		}

		private MultipleGiftsPanelWidget GetWidget()
		{
			MultipleGiftsPanelWidget widget = null;
			if(_playerWidgetPool.Count > 0)
			{	
				widget = _playerWidgetPool[0];
				_playerWidgetPool.RemoveAt(0);
			}	
			else
			{
				// The pool is empty, so a new copy is made from the prefab.
				widget = Instantiate(_playerWidget);
			}
			return widget;
		}


		#region RoomEvents

		public override void OnUserEnter(int position, Kiss.Room.Player player){
			// Room events are ignored unless the shop is in multiple-gifts mode.
			if (!_shop.isMultipleGifts) {
				return;
			}
			var readOnlyPlayer = player.readOnly;
			// Applies the same blacklist and self filters as Show, without Show's validity checks.
			if ((PlayerStats.readOnly.blackList == null || !PlayerStats.readOnly.blackList.IsPlayerInBlackList (readOnlyPlayer.profile.userId))
				&& PlayerStats.readOnly.profile != null && readOnlyPlayer.profile.userId != PlayerStats.readOnly.profile.userId) {
				AddWidgetInScrolles (position, readOnlyPlayer);
			}
			_shop.UpdateProfiles ();
		}

		public override void OnUserExit(int position){ 
			if (!_shop.isMultipleGifts) {
				return;
			}
			// A leaving player may sit in the all list and in one gender list, so each list is
			// checked for that seat.
			AddToPool(_allWidgetsOnScene, position);
			AddToPool(_maleWidgetsOnScene, position);
			AddToPool(_femaleWidgetsOnScene, position);
			_shop.UpdateProfiles ();
		}


		#endregion
	}
}
