/*
 * Shows one novice task's title, first subtask description, first reward and the subtask's gift
 * images, recycling GiftItem instances between Initialize calls. Each Initialize first returns
 * shown items to a pool and hides them, then draws items back out as needed. The back and shop
 * buttons forward to callbacks given at Initialize, and the shop callback always gets an empty
 * target.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Player;
using Kiss.UI.Common;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class NoviceTaskInfoPanel : MonoBehaviour
    {
        [SerializeField] private Text _taskName;
        [SerializeField] private Text _taskDesc;
        [SerializeField] private ProductViewAdditionalImage _rewardInfo;
        [SerializeField] private Transform _content;
        [SerializeField] private GiftItem _giftPrefab;

        private Subtask _subTask;
        private Action _onBackPressed;
        private Action<string> _onShopPressed;

        private readonly List<GiftItem> _giftItems = new List<GiftItem>();
        private readonly List<GiftItem> _giftItemsPool = new List<GiftItem>();

        public void Initialize(TaskReadOnly task, Action onBackPressed, Action<string> onShopPressed)
        {
            ClearGiftItems();
            _onShopPressed = onShopPressed;
            _onBackPressed = onBackPressed;
            // Indexing [0] needs at least one subtask; only the first is shown.
            _subTask = task.subtasks[0];
            _taskName.text = task.title;
            _taskDesc.text = _subTask.description;
            ProductsReadOnly reward = task.rewards.FirstOrDefault();
            // With no rewards, the reward view keeps whatever an earlier call put there.
            if (reward != null)
            {
                _rewardInfo.Initialize(reward.type, (int)reward.count);
            }
            InitGiftsItems();
        }

        public void OnBackButtonPressed()
        {
            if (_onBackPressed != null)
            {
                _onBackPressed.Invoke();
            }
        }

        public void OnGoToShopButtonPressed()
        {
            if (_onShopPressed != null)
            {
                _onShopPressed.Invoke(string.Empty);
            }
        }

        #region Private methods

        /// <summary>
        /// Reuses the oldest pooled item first and instantiates under the content transform only
        /// when the pool is empty.
        /// </summary>
        private GiftItem GetGiftItem()
        {
            GiftItem giftItem = null;
            if (_giftItemsPool.Count == 0)
            {
                giftItem = Instantiate(_giftPrefab, _content);
            }
            else
            {
                giftItem = _giftItemsPool[0];
                _giftItemsPool.RemoveAt(0);
            }
            return giftItem;
        }

        private void InitGiftsItems()
        {
            foreach (uint giftId in _subTask.giftIds)
            {
                GiftItem giftItem = GetGiftItem();
                giftItem.Initialize(giftId);
                giftItem.gameObject.SetActive(true);
                _giftItems.Add(giftItem);
            }
        }

        /// <summary>
        /// Moves shown items to the pool, then hides and resets every pooled item, including
        /// leftovers from earlier calls, so items beyond the new gift count stay hidden.
        /// </summary>
        private void ClearGiftItems()
        {
            foreach (GiftItem giftItem in _giftItems)
            {
                _giftItemsPool.Add(giftItem);
            }
            _giftItems.Clear();
            foreach (GiftItem giftItem in _giftItemsPool)
            {
                giftItem.Clear();
            }
        }
        #endregion
    }
}
