/*
 * Renders one subgroup of the league table: player rows with separators between them, a next or
 * previous league cup badge, and coin, star and prize rewards. Initialize does all the setup and
 * stores the prizes, group and screen view that the star and prize handlers read later, so it must
 * run before those buttons are pressed. Existing children of the slots container are pooled and
 * reused in order on each call. New slots or separators are instantiated only when a pool runs
 * out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityEngine.UI;
using Extensions = Kiss.Utils.Extensions;

namespace Kiss.UI.Leagues
{
	public class LeaguePlacesGroup : ValidateMonoBehaviour
	{
		/// <summary>
		/// Which cup badge the group shows: the next league's, the previous league's, or none.
		/// </summary>
		public enum CupType
		{
			Previous,
			Next,
			Nothing
		}
		
		[SerializeField] private LeaguePlayerSlot _playerSlotPrefab;
		[SerializeField] private GameObject _noLeadersYetSlot;
		[SerializeField] private GameObject _separatorPrefab;
		[SerializeField] private Transform _slotsContainer;
		
		[SerializeField] private GameObject _rewards;
		[SerializeField] private HorizontalLayoutGroup _righRewards;
		/// <summary>
		/// Two placements of the previous-league cup. Initialize uses the left one when there is a
		/// prize and the centered one otherwise.
		/// </summary>
		[SerializeField] private GameObject _prevCenterCupReward;
		[SerializeField] private GameObject _prevLeftCupReward;
		[SerializeField] private GameObject _nextCupReward;
		[SerializeField] private GameObject _coinsReward;
		[SerializeField] private Text _coinsAmount;
    
		[SerializeField] private GameObject _starsReward;
		[SerializeField] private List<GameObject> _starsRewardStars;
    
		[SerializeField] private RectTransform _starsRewardBtn;
    
		[SerializeField] private List<ImageEx> _stars;
    
		[SerializeField] private GameObject _prizesReward;
		[SerializeField] private RectTransform _prizesRewardBtn;
		private LeaguesScreenView _screenView;
		
		private Prizes _prizes;
		private LeagueSubgroup _group;
		
		public void Initialize(LeagueSubgroup group, bool isLessMinPoints, Prizes prizes, CupType cupType, LeaguesScreenView screenView, PopupWithText hint = null, bool hideUsers = false)
		{
			InitializeCupsHints(hint);
			
			_screenView = screenView;
			
			_prizes = prizes;
			_group = group;

			InitializePlayersList(group, isLessMinPoints, hideUsers);
			
			LeagueReadOnly currentLeague = PlayerStats.readOnly.league;
			
			// A group counts as prized when its prizes are non-empty or carry at least one star.
			bool hasPrize = prizes != null && (!prizes.isEmpty || (prizes.stars != null && prizes.stars.count > 0));
			// cups
			_prevLeftCupReward.SetActive(false);
			_prevCenterCupReward.SetActive(false);
			var prevCup = hasPrize ? _prevLeftCupReward : _prevCenterCupReward;

			_nextCupReward.SetActive(cupType == CupType.Next);
			prevCup.SetActive(cupType == CupType.Previous);
			
			if(cupType == CupType.Next)
			{
				uint maxLeagueId = GameConfig.instance.leaguesConfig != null ? GameConfig.instance.leaguesConfig.Max(x => x.leagueId) : 0;
				// The next cup loads only when that league is configured. With a current league of
				// 3 and a max of 5, cup 4 loads; at league 5, the existing image stays.
				if(currentLeague != null && currentLeague.leagueId + 1 <= maxLeagueId)
				{
					var rawImg = _nextCupReward.GetComponentInChildren<RemoteRawImage>();
					if(rawImg != null) { rawImg.Load(GameConfig.instance.GetLeagueCupImageUrl(currentLeague.leagueId + 1)); }
				}
			}
			
			if(cupType == CupType.Previous)
			{
				uint minLeagueId =  GameConfig.instance.leaguesConfig != null ? GameConfig.instance.leaguesConfig.Min(x => x.leagueId) : 0;
				// The same bound check runs toward the lowest configured league for the previous
				// cup.
				if(currentLeague != null && currentLeague.leagueId - 1 >= minLeagueId)
				{
					var rawImg = prevCup.GetComponentInChildren<RemoteRawImage>();
					if(rawImg != null) { rawImg.Load(GameConfig.instance.GetLeagueCupImageUrl(currentLeague.leagueId - 1)); }
				}
			}
			
			// rewards
			
			if(prizes != null && !prizes.isEmpty)
			{
				_righRewards.gameObject.SetActive(true);
				
				if (prizes.products != null)
				{
					RewardProduct coinProduct = prizes.products.Find(x => x.productId == ProductType.Coins);
					
					// Without a coins product, the amount text keeps whatever it showed before.
					if (coinProduct != null)
					{
						_coinsAmount.text = coinProduct.count.ToString();
					}
				}
			}
			else
			{
				_righRewards.gameObject.SetActive(false);
			}
			
			bool onlyCoinsReward = prizes != null && !prizes.isEmpty && prizes.products.Find(x => x.productId == ProductType.Coins) != null && prizes.products.Count == 1;
			// For example, prizes of only coins with CupType.Nothing hide the whole rewards block.
			_rewards.SetActive(cupType != CupType.Nothing || (prizes != null && !prizes.isEmpty && !onlyCoinsReward));
			
			// stars
			_starsReward.SetActive(GameConfig.instance.leagueStarsEnabled);
			if (GameConfig.instance.leagueStarsEnabled)
			{
				int starsCount = prizes != null && prizes.stars != null ? prizes.stars.count : 0;
				// The stars block is shown only for a positive count, with that many icons lit; 2
				// stars light icons 0 and 1.
				_starsReward.SetActive(starsCount > 0);
				for (int i = 0; i < _starsRewardStars.Count; i++)
				{
					_starsRewardStars[i].SetActive(i < starsCount);
				}
			}
			else
			{
				_starsReward.SetActive(false);
			}
			
			// prizes
			_prizesReward.SetActive(prizes != null && prizes.products != null && !(prizes.products.Count == 1 && prizes.products[0].productId == ProductType.Coins));

		    _righRewards.childAlignment = GameConfig.instance.leagueStarsEnabled ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter;
		}
		
		public void OnStarsPressed()
		{
			// Needs Initialize to have stored prizes with stars; the rect is taken relative to the
			// ScreenRect root.
			_screenView.ShowStarsInfoPopup(_prizes.stars.count, _prizes.stars.cost, _starsRewardBtn.GetRelativeRect(ScreenRect.instance.rectTransform));
			// The statistic carries the group's levelPlaceId and the current league id.
			Statistic.Send(Statistics.LogKeys.starsLeagueGroupPressed, 1, _group.levelPlaceId.ToString(), PlayerStats.readOnly.league.leagueId.ToString(), string.Empty);
		}
		
		public void OnPrizesPressed()
		{
			_screenView.ShowRewardsInfoPopup(_prizes, _prizesRewardBtn.GetRelativeRect(ScreenRect.instance.rectTransform), null);
		}
		
		private void InitializeCupsHints(PopupWithText hint)
		{
			// Without a hint, the buttons keep their earlier listeners. With one, each listener is
			// replaced, so repeated calls don't stack.
			if(hint != null)
			{
				Button prevBtn = _prevCenterCupReward.GetComponent<Button>();
				prevBtn.onClick.RemoveAllListeners();
				prevBtn.onClick.AddListener(() => hint.Show(_prevCenterCupReward.GetComponent<RectTransform>().GetRelativeRect(ScreenRect.instance.rectTransform), LocalizationData.instance.GetString("hint_prev_league", "Going to the previous league")));
            
				Button prevLBtn = _prevLeftCupReward.GetComponent<Button>();
				prevLBtn.onClick.RemoveAllListeners();
				prevLBtn.onClick.AddListener(() => hint.Show(_prevLeftCupReward.GetComponent<RectTransform>().GetRelativeRect(ScreenRect.instance.rectTransform), LocalizationData.instance.GetString("hint_prev_league", "Going to the previous league")));
            
				Button nextBtn = _nextCupReward.GetComponent<Button>();
				nextBtn.onClick.RemoveAllListeners();
				nextBtn.onClick.AddListener(() => hint.Show(_nextCupReward.GetComponent<RectTransform>().GetRelativeRect(ScreenRect.instance.rectTransform), LocalizationData.instance.GetString("hint_next_league", "Going to the next league")));
			}
		}
		
		private void InitializePlayersList(LeagueSubgroup group, bool isLessMinPoints, bool hideUsers)
		{
			List<LeaguePlayerSlot> playersSlots = new List<LeaguePlayerSlot>();
			List<GameObject> separators = new List<GameObject>();
			// Every existing child is hidden and sorted into pools. Player slots form one pool;
			// every other child except the no-leaders placeholder counts as a separator.
			foreach(Transform child in _slotsContainer)
			{
				child.gameObject.SetActive(false);
				LeaguePlayerSlot playerSlot = child.GetComponent<LeaguePlayerSlot>();
				if(playerSlot == null && child.gameObject != _noLeadersYetSlot)
				{
					separators.Add(child.gameObject);
				}
				else if(playerSlot != null)
				{
					playersSlots.Add(playerSlot);
				}
			}
			
			// With hideUsers and enough points, the group stays empty: all children are hidden and
			// no placeholder is shown.
			if(!isLessMinPoints && hideUsers)
			{
				return;
			}
			
			// The placeholder appears for a null or empty list.
			_noLeadersYetSlot.SetActive(group.list == null || group.list.Count == 0);
			
			if(group.list == null)
			{
				return;
			}
			
			bool first = true;
			foreach(LeagueUser user in group.list)
			{
				LeaguePlayerSlot slot = GetLeaguePlayerSlot(ref first, separators, playersSlots);
				// Below the minimum points, -1 is passed instead of the user's place.
				slot.Initialize(user.profile, isLessMinPoints ? -1 : user.placeId, user.extraPoints, user.stars, OnPlayerStarsPressed, hideUsers);
			}
			
			// pad to 5 for popup
			if(hideUsers && group.list.Count < 5)
			{
				int pad = 5 - group.list.Count;
				for(int i = 0; i < pad; i++)
				{
					LeaguePlayerSlot slot = GetLeaguePlayerSlot(ref first, separators, playersSlots);
					slot.Initialize(null, -1, 0, 0, OnPlayerStarsPressed, hideUsers);
				}
			}
		}
		
		/// <summary>
		/// first is passed by ref so the whole list, padding included, shares one flag. Every slot
		/// except the first gets a separator before it.
		/// </summary>
		private LeaguePlayerSlot GetLeaguePlayerSlot(ref bool first, List<GameObject> separators, List<LeaguePlayerSlot> playersSlots)
		{
			LeaguePlayerSlot slot = null;
			if(!first)
			{
				if(separators.Count > 0)
				{
					var sep = separators[0];
					separators.RemoveAt(0);
                    
					sep.gameObject.SetActive(true);
					// Moving reused items to the end keeps sibling order matching call order;
					// instantiated items are already appended as the last child.
					sep.transform.SetAsLastSibling();
				}
				else
				{
					Instantiate(_separatorPrefab, _slotsContainer);
				}
			}
			else
			{
				first = false;
			}
            
			if(playersSlots.Count > 0)
			{
				slot = playersSlots[0];
				playersSlots.RemoveAt(0);
                
				slot.gameObject.SetActive(true);
				slot.transform.SetAsLastSibling();
			}
			else
			{
				slot = Instantiate(_playerSlotPrefab.gameObject, _slotsContainer).GetComponent<LeaguePlayerSlot>();
			}
			
			return slot;
		}

		/// <summary>
		/// Forwards a row's star press to the screen view's popup.
		/// </summary>
		private void OnPlayerStarsPressed(int stars, Rect starsRect)
		{
			_screenView.ShowUserStarsInfoPopup(stars, starsRect);
		}
	}
}
