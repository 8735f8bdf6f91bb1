/*
 * Shows one contest subgroup: its players with separators between them, a reward caption with coin
 * and prize indicators, and a rewards button. SetData stores the subgroup and rebuilds the view.
 * It reuses the slots and separators already under the players container: all are hidden first,
 * then taken in order and moved to the end so the visible order matches the user list. New ones
 * are instantiated when the pools run out. Player slot clicks and the rewards button are forwarded
 * through the two events, the latter with the button rect relative to the ScreenRect singleton.
 */
using System;
using System.Collections.Generic;
using Kiss.ActionLeague;
using Kiss.Basic;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Utils.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.ActionLeague
{
	public class ActionLeagueSubgroupView : ValidateMonoBehaviour
	{
		[Header("Controls")]
		[SerializeField]
		private Text _coinsAmount;

		[SerializeField]
		private Text _rewardCaption;

		[SerializeField]
		private RectTransform _playersContainer;

		[SerializeField]
		private Button _rewardsButton;

		[SerializeField]
		private RectTransform _rewardsButtonRT;

		/// <summary>
		/// Lives among the container's children; SetupPlayers excludes it from the separator pool
		/// and toggles it separately.
		/// </summary>
		[SerializeField]
		private GameObject _noLeadersYetPlaceholder;

		[SerializeField]
		private GameObject _coinsObj;

		[SerializeField]
		private GameObject _prizesObj;

		[Header("Prefabs")]
		[SerializeField]
		private GameObject _playersSeparator;

		[SerializeField]
		private PlayerActionLeagueSlotView _playerSlotPrefab;

		private ContestSubgroupReadOnly _subgroup;

		/// <summary>
		/// When the subgroup has no rewards, this chooses between the participating and
		/// not-participating captions.
		/// </summary>
		private bool _isOnTop;

		public event Action<ShortProfileReadOnly> onPlayerButtonClicked;

		public event Action<Prizes, Rect> onRewardsButtonClicked;

		public void SetData(ContestSubgroupReadOnly subgroup, bool isOnTop = false)
		{
			_isOnTop = isOnTop;
			_subgroup = subgroup;
			SetupPlayers();
			SetupRewards();
			// Clears the previous listener so repeated SetData calls don't stack handlers.
			_rewardsButton.onClick.RemoveAllListeners();
			_rewardsButton.onClick.AddListener(delegate
			{
				// The closure reads _subgroup at click time, so it always reports the latest
				// subgroup's rewards.
				onRewardsButtonClicked.Dispatch((Prizes)_subgroup.rewards, _rewardsButtonRT.GetRelativeRect(SingletonMonoBehaviour<ScreenRect>.instance.rectTransform));
			});
		}

		private void OnDestroy()
		{
			_rewardsButton.onClick.RemoveAllListeners();
			foreach (Transform item in _playersContainer)
			{
				PlayerActionLeagueSlotView component = item.GetComponent<PlayerActionLeagueSlotView>();
				if (!(component == null))
				{
					// Unsubscribes the handlers that GetContestPlayerSlot attached to instantiated
					// slots.
					component.onButtonClicked -= OnPlayerSlotButtonClicked;
				}
			}
		}

		private void SetupPlayers()
		{
			List<PlayerActionLeagueSlotView> slots = new List<PlayerActionLeagueSlotView>();
			List<GameObject> separators = new List<GameObject>();
			// Hides every child, then pools children with a slot component as slots and the rest,
			// except the placeholder, as separators.
			foreach (Transform item in _playersContainer)
			{
				item.gameObject.SetActive(value: false);
				PlayerActionLeagueSlotView component = item.GetComponent<PlayerActionLeagueSlotView>();
				if (component == null && item.gameObject != _noLeadersYetPlaceholder)
				{
					separators.Add(item.gameObject);
				}
				else if (component != null)
				{
					slots.Add(component);
				}
			}
			// Shown for a null or empty user list.
			_noLeadersYetPlaceholder.SetActive(_subgroup.users == null || _subgroup.users.Count == 0);
			if (_subgroup.users == null)
			{
				return;
			}
			// A separator goes before every user but the first, e.g. 3 users use 3 slots and 2
			// separators.
			bool isFirst = true;
			foreach (ContestUserReadOnly user in _subgroup.users)
			{
				if (isFirst)
				{
					isFirst = false;
				}
				else if (separators.Count > 0)
				{
					GameObject gameObject = separators[0];
					separators.RemoveAt(0);
					gameObject.gameObject.SetActive(value: true);
					// Moving each reused item to the end builds the list in user order, after the
					// hidden leftovers.
					gameObject.transform.SetAsLastSibling();
				}
				else
				{
					// A fresh instance is created as the container's last child, so ordering still
					// holds.
					UnityEngine.Object.Instantiate(_playersSeparator, _playersContainer);
				}
				// Points are cast to int; the player is marked as the local user only when a
				// profile exists and user ids match; the last flag tells the slot whether rewards
				// exist.
				GetContestPlayerSlot(slots).Initialize(user, _subgroup.place, (int)user.user.contestPoints, SingletonMonoBehaviour<ActionLeagueController>.instance.GetPointsIcon(), ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile != null && ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.userId == user.user.userId, _subgroup.rewards != null);
			}
		}

		private void OnPlayerSlotButtonClicked(ShortProfileReadOnly user)
		{
			this.onPlayerButtonClicked.Dispatch(user);
		}

		private void SetupRewards()
		{
			// The reward branch needs a non-null, non-empty reward with a products list.
			ContestPrizes rewards = _subgroup.rewards;
			if (rewards != null && !rewards.isEmpty && rewards.products != null)
			{
				_rewardCaption.text = LocalizationData.instance.GetString("reward", "Reward");
				// True only when the single product is coins and there are no goods, frame, hats
				// or icons.
				bool onlyCoins = rewards.products.Count == 1 && rewards.products[0].productId == ProductType.Coins && (rewards.goods == null || rewards.goods.Count == 0) && rewards.frame == null && (rewards.hats == null || rewards.hats.Count == 0) && (rewards.icons == null || rewards.icons.Count == 0);
				_prizesObj.SetActive(!onlyCoins);
				RewardProduct rewardProduct = rewards.products.Find((RewardProduct x) => x.productId == ProductType.Coins);
				// With no coin product, the coins object is left in whatever state it already had.
				if (rewardProduct != null)
				{
					_coinsAmount.text = rewardProduct.count.ToString();
					_coinsObj.SetActive(value: true);
				}
			}
			else
			{
				// With no rewards, both indicators are hidden and the caption reflects _isOnTop.
				if (_isOnTop)
				{
					_rewardCaption.text = LocalizationData.instance.GetString("unity_players_competitions", "Players participating in competitions");
				}
				else
				{
					_rewardCaption.text = LocalizationData.instance.GetString("unity_players_nocompetitions", "Players not participating in competitions");
				}
				_coinsObj.SetActive(value: false);
				_prizesObj.SetActive(value: false);
			}
		}

		/// <summary>
		/// Takes the next pooled slot, or instantiates one and subscribes its click handler; only
		/// instantiated slots are subscribed here.
		/// </summary>
		private PlayerActionLeagueSlotView GetContestPlayerSlot(List<PlayerActionLeagueSlotView> playersSlots)
		{
			PlayerActionLeagueSlotView playerActionLeagueSlotView = null;
			if (playersSlots.Count > 0)
			{
				playerActionLeagueSlotView = playersSlots[0];
				playersSlots.RemoveAt(0);
				playerActionLeagueSlotView.gameObject.SetActive(value: true);
				playerActionLeagueSlotView.transform.SetAsLastSibling();
			}
			else
			{
				playerActionLeagueSlotView = UnityEngine.Object.Instantiate(_playerSlotPrefab, _playersContainer);
				playerActionLeagueSlotView.onButtonClicked += OnPlayerSlotButtonClicked;
			}
			return playerActionLeagueSlotView;
		}
	}
}
