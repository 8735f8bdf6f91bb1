/*
 * Shows one contest subgroup: a column of player rows with dividers between them, and a row of
 * product reward slots followed by a button for extra rewards. SetData stores the subgroup and
 * callback, then rebuilds players and then rewards. Both rebuilds follow the same pattern.
 * Existing children are hidden and collected, then each item takes the first spare and moves it
 * last, with instantiation only when no spares are left. As a result, children end up in data
 * order. The extra-rewards button reports the subgroup's rewards and its own transform through the
 * stored callback.
 */
using System;
using System.Collections.Generic;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Stats;
using Kiss.UI.Leagues;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Contest {
	public class ContestSubgroupWidget : MonoBehaviour {
		
		[SerializeField] private HorizontalLayoutGroup _rewardsContainer;
		[SerializeField] private ProductRewardSlot _productRewardPrefab;
		[SerializeField] private RectTransform _playersContainer;
		[SerializeField] private Button _superrewardsButton;
		[SerializeField] private GameObject _playersSeparator;
		[SerializeField] private ContestPlayerSot _playerSlotPrefab;
		[SerializeField] private Text _rewardTitleText;
		[SerializeField] private GameObject _noLeadersYetPlaceholder;
		[SerializeField] private GameObject _shadowObj;
		
		private ContestSubgroupReadOnly _subgroup;
		private Action<ContestPrizes, Transform> _onSuperRewardPressed;
		
		public void SetData(ContestSubgroupReadOnly subgroup, Action<ContestPrizes, Transform> onSuperRewardPressed) {

			_subgroup = subgroup;
			_onSuperRewardPressed = onSuperRewardPressed;

			SetupPlayers();
			SetupRewards();
			
		}


		private void SetupRewards() {

			var prizes = _subgroup.rewards;

			var oldItems = new List<ProductRewardSlot>();

			// Reward slots are hidden and pooled. Other children, apart from the shadow object,
			// the extra-rewards button and the title text, are destroyed.
			foreach (Transform child in _rewardsContainer.transform) {
				if (child.gameObject == _shadowObj) continue;
				var rewardSlot = child.GetComponent<ProductRewardSlot>();
				if (rewardSlot != null) {
					oldItems.Add(rewardSlot);
					rewardSlot.gameObject.SetActive(false);
				}
				else if(child.gameObject != _superrewardsButton.gameObject && child.gameObject != _rewardTitleText.gameObject) {
					Destroy(child.gameObject);
				}
			}

			var showProducts = prizes != null && !prizes.isEmpty;
			// Extra rewards count when any collection gift, new gift, hat or icon list is
			// non-empty or a frame is set, whether or not products exist.
			var showSuperRewards = prizes != null && ((prizes.collectionGifts != null && prizes.collectionGifts.Count > 0) || 
				(prizes.newGifts != null && prizes.newGifts.Count > 0) || 
				(prizes.hats != null && prizes.hats.Count > 0) || 
				(prizes.icons != null && prizes.icons.Count > 0) || 
				prizes.frame != null);

			if (showProducts) {
				foreach (var product in prizes.products) {
					
					ProductRewardSlot slot = null;
					if (oldItems.Count > 0) {
						slot = oldItems[0];
						oldItems.RemoveAt(0);
						slot.gameObject.SetActive(true);
						slot.transform.SetAsLastSibling();
					} else {
						slot = Instantiate(_productRewardPrefab.gameObject, _rewardsContainer.transform).GetComponent<ProductRewardSlot>();
					}

					slot.Initialize(product.productId, (int)product.count, ProductSize.small);

				}
			}

			_superrewardsButton.gameObject.SetActive(showSuperRewards);
			// Moved last so it follows every product slot.
			_superrewardsButton.transform.SetAsLastSibling();
			// With no products the container is hidden, along with any children it holds.
			_rewardsContainer.gameObject.SetActive(showProducts);

		}
		
		
		private void SetupPlayers() {

			var oldItems = new List<ContestPlayerSot>();
			var separators = new List<GameObject>();

			// Every child is hidden first. Non-slot children other than the placeholder are pooled
			// as separators.
			foreach(Transform child in _playersContainer) {
				child.gameObject.SetActive(false);
				var playerSlot = child.GetComponent<ContestPlayerSot>();
				if (playerSlot == null && child.gameObject != _noLeadersYetPlaceholder) {
					separators.Add(child.gameObject);
				} else if (playerSlot != null) {
					oldItems.Add(playerSlot);
				}
			}
			
			_noLeadersYetPlaceholder.SetActive(_subgroup.users == null || _subgroup.users.Count == 0);
			
			var firstCell = true;
			
			foreach(var user in _subgroup.users) {
				
				// Separators go only between rows, so n users give n-1 separators. Three users
				// give: slot, separator, slot, separator, slot.
				if (!firstCell) {
					if (separators.Count > 0) {
					var sep = separators[0];
					separators.RemoveAt(0);
					sep.gameObject.SetActive(true);
					sep.transform.SetAsLastSibling();
					} else {
						Instantiate(_playersSeparator, _playersContainer);
					}
				} else {
					firstCell = false;
				}
				
				ContestPlayerSot slot = GetContestPlayerSlot(oldItems);
				// The subgroup's place is passed rather than the user's rank; ContestPlayerSot
				// uses it for the icon and colour.
				slot.SetUser(user, _subgroup.place);
				
			}

		}
		
		
		/// <summary>
		/// Takes the first spare slot and removes it from the caller's list, reactivating it and
		/// moving it last. When none are left, a new slot is instantiated as the container's last
		/// child.
		/// </summary>
		private ContestPlayerSot GetContestPlayerSlot(List<ContestPlayerSot> playersSlots) {
			
			ContestPlayerSot slot = null;
			
			if (playersSlots.Count > 0) {
				slot = playersSlots[0];
				playersSlots.RemoveAt(0);
				slot.gameObject.SetActive(true);
				slot.transform.SetAsLastSibling();
			} else {
				slot = Instantiate(_playerSlotPrefab.gameObject, _playersContainer).GetComponent<ContestPlayerSot>();
			}

			return slot;
			
		}
		
		
		public void OnSuperRewardPressed() {
			// The callback is invoked only when SetData supplied one.
			if (_onSuperRewardPressed != null) {
				_onSuperRewardPressed(_subgroup.rewards, _superrewardsButton.transform);
			}
		}
		
		
	}
}
