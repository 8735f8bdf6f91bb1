/*
 * Base list widget for inventory goods with expiry times. SetData stores the bag, the active good
 * id and the new-good ids, hands the goods to the generic list, then wires the empty placeholder
 * and builds the views. Per-view callbacks mark the active good and new goods by id and forward
 * presses to OnItemPressed, while subclasses decide what placeholder and item presses do.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Stats;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Inventory
{
    public abstract class ExpiredGoodsWidget : CommonGoodsWidget<ExpiredGoodView, ExpiredGoodReadOnly>
    {

        #region Serialization
        [SerializeField]
        private ExpiredGoodsEmptyPlaceholder _emptyPlaceholder;
        #endregion

        /// <summary>
        /// Latest bag given to SetData or UpdateData; Setup reads its goods count to toggle the
        /// placeholder.
        /// </summary>
        private InventoryBagReadOnly _inventoryBag;

        public virtual void OnPlaceholderPressed()
        {

        }

        /// <summary>
        /// A null newGoodIdList becomes an empty list, so ItemIsNew and view setup can call
        /// Contains on it directly. Setup runs only after the list has received the goods.
        /// </summary>
        public virtual void SetData(InventoryBagReadOnly bag, string activeGoodId, List<string> newGoodIdList)
        {
            _inventoryBag = bag;
            
            _activeGoodId = activeGoodId;
            _newGoodIdList = newGoodIdList ?? new List<string>();
            _emptyPlaceholder.gameObject.SetActive(_inventoryBag.goods.Count == 0);
            _emptyPlaceholder.onPlaceholderPressed -= OnPlaceholderPressed;

            SetData(_inventoryBag.goods.ToList(), activeGoodId, newGoodIdList);

            Setup();
        }

        /// <summary>
        /// Stores new state without rebuilding or re-marking views; call SetActiveElement or
        /// SetData to refresh them.
        /// </summary>
        public void UpdateData(InventoryBagReadOnly bag, string activeGoodId)
        {
            _inventoryBag = bag;
            _activeGoodId = activeGoodId;
        }

        public void SetActiveElement(string activeGoodId)
        {
            _activeGoodId = activeGoodId;
            UpdateActiveElement();
        }

        public void SetPlaceholderText(string text)
        {
            _emptyPlaceholder.SetText(text);
        }

        private void CleanDublicatedBags()
        {
            var allActionFrames = GameConfig.instance.actionItemsConfig.actionItemsSets
                .Find(c => c.type == Artifact.Type.Frames);
            var duplications = _inventoryBag.goods.ToList()
                .Find(g => allActionFrames.actionItems.Find(i => i.itemId == g.id) == null);
        }

        private void Setup()
        {
            _emptyPlaceholder.gameObject.SetActive(_inventoryBag.goods.Count == 0);
            // Unsubscribing before subscribing keeps a single handler even when SetData runs many
            // times.
            _emptyPlaceholder.onPlaceholderPressed -= OnPlaceholderPressed;
            _emptyPlaceholder.onPlaceholderPressed += OnPlaceholderPressed;

            SetupItemsList();
        }

        protected override string GetItemId(ExpiredGoodView view)
        {
            return view.item.id;
        }

        protected override string GetItemId(ExpiredGoodReadOnly item)
        {
            return item.id;
        }

        protected override bool ItemIsNew(ExpiredGoodReadOnly item)
        {
            return _newGoodIdList.Contains(item.id);
        }

        /// <summary>
        /// Each view learns whether it is active and whether it is new by comparing its id with the
        /// stored ids.
        /// </summary>
        protected override void OnInstantiateElementView(ExpiredGoodView view, ExpiredGoodReadOnly data)
        {
            view.SetData(data, data.id.Equals(_activeGoodId), _newGoodIdList.Contains(data.id));
            view.onItemPressed += OnItemPressed;
        }

        protected override bool ItemIsCurrent(ExpiredGoodView item)
        {
            return _activeGoodId == item.item.id;
        }
    }
}
