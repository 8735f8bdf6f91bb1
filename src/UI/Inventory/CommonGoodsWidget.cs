/*
 * Base for inventory list widgets: keeps a data list, the active item id and a list of new ids,
 * and builds one instantiated prefab view per data item under a content transform. SetupItemsList
 * destroys the old views, orders the data as new items first and then the rest, instantiates a
 * view per item and hands each to OnInstantiateElementView, which fills the view and wires its
 * press events back to the widget. Subclasses supply how an id is read from a view or a data item
 * and what a press does. SetActiveElement only refreshes the selected markers on existing views,
 * while SetData rebuilds them.
 */
#region using

using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Effects;
using Kiss.UI.Common;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace Kiss.UI.Inventory
{
    public abstract class CommonGoodsWidget<TView, TData> : MonoBehaviour where TView : BaseGoodView<TData>
    where TData : IReadOnly
    {
        #region Fields
        [SerializeField] protected TView _itemPrefab;
        [SerializeField] protected RectTransform _contentTransform;
        [SerializeField] protected Text _titleText;
        
        /// <summary>
        /// Id of the equipped item, compared by string equality; a null id matches no item that has
        /// a real id.
        /// </summary>
        protected string _activeGoodId;
        protected List<string> _newGoodIdList;
        /// <summary>
        /// Holds views in reverse order of creation, since SetupItemsList inserts each new view at
        /// index 0.
        /// </summary>
        protected List<TView> _itemsView = new List<TView>();

        protected List<TData> _goodsListModel = new List<TData>();

        #endregion
        
        #region Virtual API

        public abstract void OnItemPressed(TData item, RectTransform rect);

        public virtual void OnViewPressed(BaseGoodView<TData> baseGood, RectTransform rect)
        {
        }
        
        #endregion

        #region Abstract API

        protected abstract string GetItemId(TView view);
        protected abstract string GetItemId(TData item);
        #endregion
        
        #region Widget API
        /// <summary>
        /// A null new-id list is replaced by an empty one because ItemIsNew and
        /// OnInstantiateElementView call Contains on it.
        /// </summary>
        public void SetData(List<TData> bag, string activeGoodId, List<string> newItemIdList)
        {
            _goodsListModel = bag;
            _activeGoodId = activeGoodId;
            _newGoodIdList = newItemIdList ?? new List<string>();
            SetupItemsList();
        }
        
        /// <summary>
        /// Only replaces the stored data and active id; existing views stay as they are until
        /// SetupItemsList or UpdateActiveElement runs.
        /// </summary>
        public void UpdateData(List<TData> bag, string activeItemId)
        {
            _goodsListModel = bag;
            _activeGoodId = activeItemId;
        }
        
        public void SetActiveElement(string activeItemId)
        {
            _activeGoodId = activeItemId;
            UpdateActiveElement();
        }
        #endregion

        #region Private API

        /// <summary>
        /// Example: data [a, b, c] with only b new gives the order [b, a, c]; views are created as
        /// children in that order, while _itemsView ends up as [c, a, b].
        /// </summary>
        protected virtual void SetupItemsList()
        {
            ClearCurrentItems();
            var newList = new List<TData>();
            var recievedList = new List<TData>();

            foreach (var good in _goodsListModel)
            {
                if (ItemIsNew(good))
                {
                    newList.Add(good);
                }
                else
                {
                    recievedList.Add(good);
                }
            }

            var convertedItemsList = new List<TData>();
            convertedItemsList.AddRange(newList);
            convertedItemsList.AddRange(recievedList);
            foreach (var good in convertedItemsList)
            {
                // Instantiate with a parent adds the object as the last child, so on-screen order
                // follows the loop, not the order of _itemsView.
                _itemsView.Insert(0,Instantiate(_itemPrefab.gameObject, _contentTransform).GetComponent<TView>());
                OnInstantiateElementView(_itemsView[0], good);
            }
        }

        protected virtual bool ItemIsNew(TData item)
        {
            return _newGoodIdList.Contains(GetItemId(item));
        }

        protected TView GetItemView(TData item)
        {
            // Matches by Equals on the data item, not by id; First throws
            // InvalidOperationException when no view holds an equal item.
            return _itemsView.First(v => v.item.Equals(item));
        }
        
        protected virtual bool ItemIsCurrent(TView item)
        {
            return GetItemId(item) == _activeGoodId;
        }

        protected virtual void OnInstantiateElementView(TView view, TData data)
        {
            var itemId = GetItemId(data);
            // A view is marked current when its id equals the active id and received when its id
            // is in the new-id list.
            var current = _activeGoodId == itemId;
            var recieved = _newGoodIdList.Contains(itemId);
            view.SetData(data, current, recieved);
            // Views are destroyed and recreated on every SetupItemsList, so these handlers are
            // added once per view object.
            view.onItemPressed += OnItemPressed;
            view.onViewPressed += OnViewPressed;
        }
        
        protected bool IsItemNew(TView item)
        {
            var itemId = GetItemId(item);
            var current = _newGoodIdList.Contains(itemId);
            return current;
        }
        
        protected bool IsItemEquipped(TView item)
        {
            var itemId = GetItemId(item);
            var current = _activeGoodId == itemId;
            return current;
        }

        protected bool IsItemNew(TData item)
        {
            var itemId = GetItemId(item);
            var current = _newGoodIdList.Contains(itemId);
            return current;
        }
        
        protected bool IsItemEquipped(TData item)
        {
            var itemId = GetItemId(item);
            var current = _activeGoodId == itemId;
            return current;
        }

        /// <summary>
        /// Skips null entries; a view that becomes current also has its new-item marker hidden.
        /// </summary>
        protected void UpdateActiveElement()
        {
            foreach (var goodView in _itemsView)
            {
                if (goodView != null)
                {
                    var currentNow = ItemIsCurrent(goodView);
                    goodView.ShowSelectedContainer(currentNow);
                    if (currentNow)
                    {
                        goodView.ShowNewItemContainer(false);
                    }
                }
            }
        }

        /// <summary>
        /// Unity defers Destroy to the end of the frame, but the list is cleared at once so old
        /// views are never mixed with the new ones.
        /// </summary>
        protected void ClearCurrentItems()
        {
            foreach (var objectView in _itemsView)
            {
                Destroy(objectView.gameObject);
            }

            _itemsView.Clear();
        }

        #endregion
    }
}
