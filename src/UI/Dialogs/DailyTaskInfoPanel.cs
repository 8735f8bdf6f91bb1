/*
 * Detail panel for one daily task. Initialize stores the back and target-UI callbacks and fills
 * the title, description, button text and the prize's first product. It then adds one GiftItem per
 * gift id. Gift items are pooled: each Initialize first returns the previous items to the pool and
 * clears them. New items are then taken from the pool before any instantiation under _content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Basic;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs {
	public class DailyTaskInfoPanel : MonoBehaviour {

		[SerializeField] private Text _taskName;
		[SerializeField] private Text _taskDesc;
		[SerializeField] private ProductViewAdditionalImage _rewardInfo;
		
		[SerializeField] private Transform _content;
		[SerializeField] private GiftItem _giftPrefab;
		
		[SerializeField] private Text _infoButtonText;
		
		private DailyTask _task;
		private Action _onBackPressed;
		private Action<string> _onTargetUiPressed;	

		private readonly List<GiftItem> _giftItems = new List<GiftItem>();
		private readonly List<GiftItem> _giftItemsPool = new List<GiftItem>();
		
		public void Initialize(DailyTask task, Action onBackPressed, Action<string> onTargetUiPressed) {
			
			ClearGiftItems();
			
			_onBackPressed = onBackPressed;
			_onTargetUiPressed = onTargetUiPressed;
			_task = task;
			
			_taskName.text = task.dailyTaskData.title;
			_taskDesc.text = task.dailyTaskData.description;
			_infoButtonText.text = task.dailyTaskData.options.buttonText;
			
			var taskData = task.dailyTaskData;
			var prize = taskData.prize;
			
			// Only the first product is shown. With no products, _rewardInfo is left as it was.
			var reward = prize.products.FirstOrDefault();
			
			if (reward != null) {
				_rewardInfo.Initialize(reward.id, (int) reward.count);
			}

			InitGiftsItems();
		}


		public void OnBackButtonPressed() {
			
			if (_onBackPressed != null)
				_onBackPressed();
			
		}
		
		public void OnGoToShopButtonPressed() {
			
			if (_onTargetUiPressed != null)
				_onTargetUiPressed(_task.dailyTaskData.targetUi);
			
		}


		/// <summary>
		/// Takes from the front of the pool. Pooled items are not reactivated here; InitGiftsItems
		/// does that.
		/// </summary>
		private GiftItem GetGiftItem() {

			GiftItem giftItem = null;

			if (_giftItemsPool.Count == 0) {
				giftItem = Instantiate(_giftPrefab, _content);
			} else {
				giftItem = _giftItemsPool[0];
				_giftItemsPool.RemoveAt(0);
			}

			return giftItem;

		}
		
		
		private void InitGiftsItems() {
			
			var giftsIds = _task.dailyTaskData.options.giftsId;

			foreach (var id in giftsIds) {
				var giftItem = GetGiftItem();
				giftItem.Initialize((uint)id);
				giftItem.gameObject.SetActive(true);
				_giftItems.Add(giftItem);
			}
		}
		
		
		/// <summary>
		/// Items move to the pool rather than being destroyed. Clear runs on every pooled item,
		/// including ones returned by earlier calls.
		/// </summary>
		private void ClearGiftItems() {

			foreach (var item in _giftItems) {
				_giftItemsPool.Add(item);
			}
			_giftItems.Clear();
			
			foreach (var item in _giftItemsPool) {
				item.Clear();
			}
			
		}
		
	}
}
