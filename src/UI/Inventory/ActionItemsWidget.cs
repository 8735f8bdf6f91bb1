/*
 * Shows every configured action item as a view, marks which ones the player owns and which one is
 * equipped, and runs a countdown timer on owned items until their finish time. SetData stores the
 * full item list, the owned list, the active id and the new-id list, then rebuilds all views
 * through the base class, which calls back into OnInstantiateElementView for each item. Pressing
 * an item toggles a single focused view. A press on the empty placeholder is forwarded to the
 * league screen.
 */
using System.Collections.Generic;
using Kiss.Artifacts;
using Kiss.Effects;
using Kiss.Stats;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using Kiss.ActionItems;

namespace Kiss.UI.Inventory
{
    public class ActionItemsWidget : CommonGoodsWidget<ActionItemView, ActionItemReadOnly>
    {
        #region Fields

        [SerializeField] private ExpiredGoodsEmptyPlaceholder _emptyPlaceholder;
        
        /// <summary>
        /// The one view currently focused, or null; OnItemPressed keeps at most one view focused at
        /// a time.
        /// </summary>
        private ActionItemView _focusedElementView;
        /// <summary>
        /// Owned items; a view counts as received only when an entry here has the same id as the
        /// view's item.
        /// </summary>
        private List<ExpiredGoodReadOnly> _inventoryList;
        #endregion

        #region Protected API

        protected override string GetItemId(ActionItemView view)
        {
            return view.item.itemId;
        }

        protected override string GetItemId(ActionItemReadOnly item)
        {
            return item.itemId;
        }

        #endregion
        #region Unity Widget API

        /// <summary>
        /// Unlike the base SetData, this also takes the owned list, which must be stored before
        /// SetupItemsList because OnInstantiateElementView searches it for every view. A null
        /// new-id list becomes an empty list so later Contains calls have a list to search.
        /// </summary>
        public void SetData(List<ActionItemReadOnly> allItemsBag, List<ExpiredGoodReadOnly> inInventoryBag,
            string activeActionItemId, List<string> newGoodIdList)
        {
            _goodsListModel = allItemsBag;
            _inventoryList = inInventoryBag;
            _activeGoodId = activeActionItemId;
            _newGoodIdList = newGoodIdList ?? new List<string>();
            SetupItemsList();
        }

        public void UpdateData(List<ActionItemReadOnly> allItemsBag, List<ExpiredGoodReadOnly> inInventoryBag,
            string activeActionItemId, List<string> newGoodIdList)
        {
            SetData(allItemsBag, inInventoryBag, activeActionItemId, newGoodIdList);
        }

        /// <summary>
        /// Toggles focus: the previous view is always unfocused, then the pressed view is focused
        /// unless it was already the focused one. Example: A focused, press A gives nothing
        /// focused; A focused, press B gives B focused. GetItemView throws if no view holds the
        /// item.
        /// </summary>
        public override void OnItemPressed(ActionItemReadOnly item, RectTransform rect)
        {
            var newFocusView = GetItemView(item);
            if (_focusedElementView != null)
            {
                _focusedElementView.UnfocusView();
            }

            if (newFocusView != _focusedElementView)
            {
                newFocusView.FocusView();
                _focusedElementView = newFocusView;
            }
            else
            {
                _focusedElementView = null;
            }
        }
        #endregion

        public void OnPlaceholderPressed()
        {
            // Only acts when the current screen is an InventoryScreen; on any other screen the
            // press is ignored.
            var current = SingletonMonoBehaviour<UIManager>.instance.currentScreen as InventoryScreen;
            if(current != null)
                current.GoToLeagueScreen();
        }

        public void SetPlaceholderText(string text)
        {
            _emptyPlaceholder.SetText(text);
        }

        private void CheckActiveActionItem(ActionItemView view,EffectType type, string itemId)
        {
            var expiredGood = _inventoryList.Find(e => e.id == itemId);
            if (expiredGood != null)
            {
                var equippedEffect = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveEffect(type);
                if (equippedEffect != null && equippedEffect.effectId.ToString() == itemId)
                    return;
            }
        }

        protected override void OnInstantiateElementView(ActionItemView view, ActionItemReadOnly data)
        {
            base.OnInstantiateElementView(view, data);
            // Equipped state comes from comparing the view's id with the active id stored by
            // SetData.
            view.MarkEquipped(IsItemEquipped(view));
  
            var itemBag = _inventoryList.Find(e => e.id == GetItemId(view));
            if (itemBag != null)
            {
                // When the countdown ends the timer is hidden and the view drops its received
                // mark, so an owned item shows as not received once its time runs out.
                view.timer.onTimerEnded += () =>
                {
                    view.timer.gameObject.SetActive(false);
                    view.MarkRecieved(false);
                };
                var finishTime = itemBag.finishTime;
                view.timer.endTime = DateUtils.ConvertToDateTime(finishTime);
                view.timer.StartTimer();

                // A finish time of zero or less hides the timer's parent object, although the
                // timer itself has already been started.
                if (finishTime <= 0)
                {
                    view.timer.transform.parent.gameObject.SetActive(false);
                }
            }


            // Received means an owned entry with this id exists, whatever its finish time.
            view.MarkRecieved(itemBag != null);
        }

        /// <summary>
        /// Returning false puts every item in the base class's received group, so SetupItemsList
        /// keeps the given list order.
        /// </summary>
        protected override bool ItemIsNew(ActionItemReadOnly item)
        {
            return false;
        }

        public void UpdateData(System.Collections.ObjectModel.ReadOnlyCollection<ActionInventoryItem> inventory ,EffectType effectType, string activeItemId)
        {
            foreach (var view in _itemsView)
            {
                CheckActiveActionItem(view, effectType, activeItemId);
            }
        }
    }
}
