/*
 * Lists all effects of one category, pairing each with the player's owned entry, matched by effect
 * id and type, and marking the one the profile has active. SetData takes the full list, the owned
 * list and the active effect, records the category from the first item and rebuilds the views
 * through the base class. Presses toggle one focused view, as in the other inventory widgets, and
 * UpdateData rechecks equipped state against a fresh copy of the inventory.
 */
using System.Collections.Generic;
using Kiss.Artifacts;
using Kiss.Effects;
using Kiss.Stats;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Inventory
{
    public class EffectsListWidget : CommonGoodsWidget<EffectView, EffectItemReadOnly>
    {
        #region Fields 

        private List<EffectInventoryItem> _inventoryList;

        /// <summary>
        /// Set from the first item passed to SetData, so it names one category only when all items
        /// share a type.
        /// </summary>
        public EffectType activeCategory { get; private set; }

        private EffectView _focusedElementView;

        #endregion

        #region Override API

        protected override string GetItemId(EffectView view)
        {
            return view.item.effectId.ToString();
        }

        protected override string GetItemId(EffectItemReadOnly item)
        {
            return item.effectId.ToString();
        }

        public override void OnItemPressed(EffectItemReadOnly item, RectTransform rect)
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
        #region Unity Widget API
        public void SetData(List<EffectItemReadOnly> allItemsBag, List<EffectInventoryItem> inInventoryBag,
             ActiveEffect activeGoodId, List<string> newGoodIdList)
        {
            _goodsListModel = allItemsBag;
            _inventoryList = inInventoryBag;
            // No active effect becomes an empty id, so no view is marked current.
            _activeGoodId = activeGoodId == null ? string.Empty : activeGoodId.effectId.ToString();
            _newGoodIdList = newGoodIdList ?? new List<string>();
            // Indexing at 0 needs a non-empty list; an empty one throws
            // ArgumentOutOfRangeException.
            activeCategory = allItemsBag[0].type;
            SetupItemsList();
        }


        /// <summary>
        /// Only views flagged as selected are unfocused; onlyDisableCanvas is passed through to
        /// each of them.
        /// </summary>
        public void UnselectAll(bool onlyDisableCanvas = false)
        {
            foreach (var item in _itemsView)
            {
                if (item.isSelected)
                {
                    item.UnfocusView(onlyDisableCanvas);
                }
            }
        }

        protected override void OnInstantiateElementView(EffectView view, EffectItemReadOnly data)
        {
            base.OnInstantiateElementView(view, data);
            // The owned entry is null when the player lacks this effect; view.SetData receives it
            // either way.
            var item = _inventoryList.Find(e => e.effectId == data.effectId && e.type == data.type);
            view.SetData(data, item);
            CheckEquippedEffect(view, data.type, data.effectId.ToString());
        }

        /// <summary>
        /// Marks the view with the profile's active effect only when the effect is owned and the
        /// active effect of that type has the same id; otherwise the view is left unchanged.
        /// </summary>
        private void CheckEquippedEffect(EffectView view, EffectType type, string effectId)
        {
            var item = _inventoryList.Find(e=> e.effectId.ToString() == effectId && e.type == type);
            if (item != null)
            {
                var equippedEffect = ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile.GetActiveEffect(type);
                if(equippedEffect != null && equippedEffect.effectId.ToString() == effectId)
                {
                    view.SetEquippedEffect(equippedEffect);
                    return;
                }
            }
        }

        /// <summary>
        /// Always false, so every effect keeps its given order in SetupItemsList.
        /// </summary>
        protected override bool ItemIsNew(EffectItemReadOnly item)
        {
            return false; 
        }
        #endregion

        public void UpdateData(System.Collections.ObjectModel.ReadOnlyCollection<EffectInventoryItem> inventory ,EffectType effectType, string activeItemId)
        {
            // A null inventory keeps the previous list rather than clearing it.
            if (inventory != null)
            {
                _inventoryList = new List<EffectInventoryItem>(inventory);
            }
            foreach (var view in _itemsView)
            {
                CheckEquippedEffect(view, effectType, activeItemId);
            }
        }
    }
}
