/*
 * Keeps a list of data items in a ScrollRect but creates widgets only for the items inside the
 * viewport, widened by 10 units at each end, and recycles the others through a pool keyed by a
 * type string. Data enters through SetData, AddData or SetDataInWidget, and each change and each
 * scroll event runs UpdateClipping. For the chosen alignment, that pass pools widgets that left
 * the view at either end, fills gaps at both ends and resizes the content. _topVisibleIdx and
 * _bottomVisibleIdx bound the shown data range, and _currentVisible holds their widgets in data
 * order. Awake must run before any data call, because the content transform is cached there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
    /// <summary>
    /// The type string decides which prefab is instantiated for an item and which pooled widget may
    /// be reused for it. It is matched against IScrollElementWidget.type.
    /// </summary>
    public abstract class IScrollElementData
    {
        public abstract string type { get; }
    }

    /// <summary>
    /// The scroller sets index to the item's data position each time it hands the widget out. It
    /// also assigns onClicked to a handler that raises the scroller's onElementClicked event.
    /// </summary>
    public abstract class IScrollElementWidget : ValidateMonoBehaviour
    {
        public int index;
        public string type;
        public Action<IScrollElementData> onClicked;

        private RectTransform _rectTransfrom;

        /// <summary>
        /// The transform is fetched lazily, so callers get it even if Awake has not yet run on this
        /// object.
        /// </summary>
        public RectTransform rectTransfrom
        {
            get
            {
                if (_rectTransfrom == null)
                {
                    _rectTransfrom = GetComponent<RectTransform>();
                }

                return _rectTransfrom;
            }
            private set => _rectTransfrom = value;
        }

        /// <summary>
        /// The layout is rebuilt first so the height reflects data just applied by SetupData. The
        /// scroller calls this right after setting up a widget and before placing the next one.
        /// </summary>
        public virtual float GetHeight()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransfrom);
            return rectTransfrom.rect.height;
        }

        /// <summary>
        /// Called each time the widget is handed out and whenever its data item is refreshed or
        /// replaced.
        /// </summary>
        public abstract void SetupData(IScrollElementData data);

        void Awake()
        {
            rectTransfrom = GetComponent<RectTransform>();
        }
    }

    [RequireComponent(typeof(ScrollRect))]
    public class VerticalScroller : MonoBehaviour
    {
        /// <summary>
        /// For each data item, the first prefab whose type equals the item's type is instantiated.
        /// If no prefab matches, CreateNewWidget returns null.
        /// </summary>
        [SerializeField] private List<IScrollElementWidget> _elementsPrefabs;

        /// <summary>
        /// Top lays items downward from the content's top edge and starts scrolled to the top.
        /// Bottom lays them upward from the bottom edge and starts scrolled to the bottom.
        /// </summary>
        [Header("Settings")] [SerializeField] private Aligment _aligment;
        /// <summary>
        /// Multiplied by Time.deltaTime to form the lerp factor in Update. For example, at 60 fps,
        /// 15/60 closes a quarter of the remaining gap each frame.
        /// </summary>
        [SerializeField] private float _scrollToCoef = 15;
        /// <summary>
        /// This gap separates neighbouring items. _topOffset replaces it above data item 0, and
        /// _bottomOffset replaces it below the last item.
        /// </summary>
        [SerializeField] private int _spacing = 10;
        [SerializeField] private int _topOffset = 10;
        [SerializeField] private int _bottomOffset = 10;
        /// <summary>
        /// onTopReached fires only when the item at exactly this index is added at the top.
        /// onBottomReached fires when index Count - threshold - 1 is added at the bottom; for
        /// example, 50 items with a threshold of 10 gives index 39.
        /// </summary>
        [SerializeField] private int _topReachedElementsThreshold = 10;
        [SerializeField] private int _bottomReachedElementsThreshold = 10;

        public event Action onTopReached;
        public event Action onBottomReached;
        public event Action<IScrollElementData> onElementClicked;

        /// <summary>
        /// The pool list is replaced by reference, so several scrollers can share widgets, and null
        /// is ignored. A widget taken from the pool is reparented under this content if needed.
        /// </summary>
        public List<IScrollElementWidget> sharedPool
        {
            set
            {
                if (value != null)
                {
                    _pool = value;
                }
            }
        }

        public enum Aligment
        {
            Top,
            Bottom
        }

        private ScrollRect _scrollRect;
        private RectTransform _contentRectTransform;

        private List<IScrollElementData> _data = new List<IScrollElementData>();

        public List<IScrollElementData> data => _data;
        public ScrollRect scrollRect => _scrollRect;

        /// <summary>
        /// These are the data indices of the first and last shown items. When nothing is shown,
        /// both hold the start item (0 for Top, the last index for Bottom), and the fill loops
        /// create that item first without stepping.
        /// </summary>
        private int _topVisibleIdx;
        private int _bottomVisibleIdx;

        public int topVisibleIdx => _topVisibleIdx;
        public int bottomVisibleIdx => _bottomVisibleIdx;

        /// <summary>
        /// Element i shows _data[_topVisibleIdx + i], ordered by data index from top to bottom on
        /// screen.
        /// </summary>
        private List<IScrollElementWidget> _currentVisible = new List<IScrollElementWidget>();
        public List<IScrollElementWidget> visibleWidgets => _currentVisible;

        /// <summary>
        /// Inactive widgets waiting for reuse. Destroyed entries are dropped on each lookup.
        /// </summary>
        private List<IScrollElementWidget> _pool = new List<IScrollElementWidget>();

        /// <summary>
        /// Set when SetData runs while the scroller is disabled or inactive. OnEnable then runs the
        /// clipping pass and jumps to _scrollWhenEnablePos.
        /// </summary>
        private bool _scrollWhenEnable;
        private Vector2 _scrollWhenEnablePos;
        /// <summary>
        /// Set by ScrollToVisibleWidget; Update then animates the content toward
        /// _scrollingToElement.
        /// </summary>
        private bool _isScrollingToElement;
        private IScrollElementWidget _scrollingToElement;

        /// <summary>
        /// Replaces all items: shown widgets go back to the pool, both indices reset to the
        /// alignment's start item, and the view refills from there. The scroll position moves to
        /// the top for Top or the bottom for Bottom, at once when active, otherwise on the next
        /// enable.
        /// </summary>
        public void SetData(List<IScrollElementData> data)
        {
            Clear();
            _data.AddRange(data);
            if (_aligment == Aligment.Bottom)
            {
                // Max keeps the index at 0 when the list is empty.
                _topVisibleIdx = _bottomVisibleIdx = Mathf.Max(0, _data.Count - 1);
            }
            else
            {
                _topVisibleIdx = _bottomVisibleIdx = 0;
            }

            UpdateClipping();
            if (!enabled || !gameObject.activeInHierarchy)
            {
                _scrollWhenEnable = true;
                _scrollWhenEnablePos = _aligment == Aligment.Top ? Vector2.up : Vector2.zero;
            }
            else
            {
                if (_aligment == Aligment.Top && _scrollRect.normalizedPosition != Vector2.up)
                {
                    _scrollRect.normalizedPosition = Vector2.up;
                }
                else if (_aligment != Aligment.Top && _scrollRect.normalizedPosition != Vector2.zero)
                {
                    _scrollRect.normalizedPosition = Vector2.zero;
                }
            }
        }

        /// <summary>
        /// The scrollPos argument picks which end of the list receives the items; it does not
        /// change the layout alignment.
        /// </summary>
        public void AddData(List<IScrollElementData> newData, Aligment scrollPos = Aligment.Bottom)
        {
            if (scrollPos == Aligment.Bottom)
            {
                AddDataToBottom(newData);
            }
            else
            {
                AddDataToTop(newData);
            }
        }
        public void AddData(IScrollElementData newData, Aligment scrollPos = Aligment.Bottom)
        {
            if (scrollPos == Aligment.Bottom)
            {
                AddDataToBottom(newData);
            }
            else
            {
                AddDataToTop(newData);
            }
        }

        /// <summary>
        /// Prepending shifts every existing index by newData.Count, so both bounds move by that
        /// amount to keep each widget mapped to its item. For example, showing 3..7 and inserting 5
        /// gives 8..12. With nothing shown, the bounds reset to the start item instead.
        /// </summary>
        public void AddDataToTop(List<IScrollElementData> newData)
        {
            _data.InsertRange(0, newData);
            if (_currentVisible.Count == 0)
            {
                _topVisibleIdx = _bottomVisibleIdx = _aligment == Aligment.Bottom ? Mathf.Max(0, _data.Count - 1) : 0;
            }
            else
            {
                _topVisibleIdx += newData.Count;
                _bottomVisibleIdx += newData.Count();
            }
            UpdateClipping();
        }

        /// <summary>
        /// Appending leaves existing indices unchanged, so the clipping pass only adds widgets if
        /// the new items fall in view.
        /// </summary>
        public void AddDataToBottom(List<IScrollElementData> newData)
        {
            _data.AddRange(newData);
            UpdateClipping();
        }

        public void AddDataToTop(IScrollElementData newData)
        {
            AddDataToTop(new List<IScrollElementData> { newData });
        }

        public void AddDataToBottom(IScrollElementData newData)
        {
            _data.Add(newData);
            UpdateClipping();
        }

        /// <summary>
        /// Pools every shown widget, removes all data and collapses the content to zero height. The
        /// visible indices are left unchanged; SetData resets them afterwards.
        /// </summary>
        public void Clear()
        {
            // The loop always takes element 0 because PoolWidget removes the widget from
            // _currentVisible.
            while (_currentVisible.Count > 0)
            {
                PoolWidget(_currentVisible[0]);
            }

            _data.Clear();
            _contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
        }

        /// <summary>
        /// The list position id - _topVisibleIdx locates the widget for a shown id. The positions
        /// of following widgets are not recomputed here, unlike in SetDataInWidget.
        /// </summary>
        public void UpdateDataInWidget(int id)
        {
            if (id >= _topVisibleIdx && id <= _bottomVisibleIdx &&
                id - _topVisibleIdx < _currentVisible.Count && id < _data.Count)
            {
                _currentVisible[id - _topVisibleIdx].SetupData(_data[id]);
            }
        }

        /// <summary>
        /// Replaces the item at id and refreshes its widget if shown, then repositions the widgets
        /// after it in case its height changed. Out-of-range ids are ignored.
        /// </summary>
        public void SetDataInWidget(int id, IScrollElementData data)
        {
            if (id < 0 || _data == null || id >= _data.Count)
            {
                return;
            }

            _data[id] = data;

            if (id >= _topVisibleIdx && id <= _bottomVisibleIdx &&
                id - _topVisibleIdx < _currentVisible.Count && id < _data.Count)
            {
                _currentVisible[id - _topVisibleIdx].SetupData(data);
            }

            UpdateItemsLayout(id);
        }

        /// <summary>
        /// offset is a position in the shown list, not a data index. The type match is exact, so
        /// subclasses of type are not returned.
        /// </summary>
        public IScrollElementWidget FindVisibleWidget(Type type, int offset)
        {
            for (int i = offset; i < _currentVisible.Count; i++)
            {
                if (_currentVisible[i].GetType() == type)
                {
                    return _currentVisible[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Only an item that already has a shown widget can be targeted. An item that is not found
        /// (-1) or not shown leaves scrolling unchanged.
        /// </summary>
        public void ScrollToVisibleWidget(IScrollElementData data)
        {
            int index = _data.IndexOf(data);
            if (index >= _topVisibleIdx && index - _topVisibleIdx < _currentVisible.Count)
            {
                _isScrollingToElement = true;
                _scrollingToElement = _currentVisible[index - _topVisibleIdx];
            }
        }

        /// <summary>
        /// The content's vertical anchors and pivot are pinned to its bottom edge for Bottom and
        /// its top edge for Top. Changing the content height then extends it away from that edge,
        /// and widget y values stay measured from it.
        /// </summary>
        void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
            _scrollRect.onValueChanged.AddListener(UpdateScroll);
            _contentRectTransform = _scrollRect.content;

            if (_aligment == Aligment.Bottom)
            {
                _contentRectTransform.anchorMin = new Vector2(_contentRectTransform.anchorMin.x, 0);
                _contentRectTransform.anchorMax = new Vector2(_contentRectTransform.anchorMax.x, 0);
                _contentRectTransform.pivot = new Vector2(_contentRectTransform.pivot.x, 0);
            }
            else
            {
                _contentRectTransform.anchorMin = new Vector2(_contentRectTransform.anchorMin.x, 1);
                _contentRectTransform.anchorMax = new Vector2(_contentRectTransform.anchorMax.x, 1);
                _contentRectTransform.pivot = new Vector2(_contentRectTransform.pivot.x, 1);
            }
        }

        /// <summary>
        /// Holds the distance at the previous animated frame, or null before the first step. The
        /// animation stops once the gap is 1 unit or less, or once it stops shrinking between
        /// frames.
        /// </summary>
        private float? prevDist;

        void Update()
        {
            if (_isScrollingToElement)
            {
                if (_scrollingToElement == null)
                {
                    return;
                }
                // The target keeps the content's x and uses the widget's negated y. In Top
                // alignment, a widget at y = -d is reached by moving the content up by d.
                Vector2 position =
                    new Vector2(_scrollRect.content.anchoredPosition.x, -_scrollingToElement.rectTransfrom.anchoredPosition.y);
                float dist = Vector2.Distance(_scrollRect.content.anchoredPosition, position);
                if ((_scrollRect.content.anchoredPosition - position).magnitude > 1 && (prevDist == null || prevDist > dist))
                {
                    _scrollRect.content.anchoredPosition =
                        Vector2.Lerp(_scrollRect.content.anchoredPosition, position, Time.deltaTime * _scrollToCoef);
                    prevDist = dist;
                }
                else
                {
                    _isScrollingToElement = false;
                    prevDist = null;
                }
                // Zeroing the velocity every frame keeps the ScrollRect's inertia from adding to
                // the animated movement.
                _scrollRect.velocity = Vector2.zero;
            }
        }

        /// <summary>
        /// Either applies a deferred SetData, running clipping and then the stored position, or
        /// collapses the content and jumps to the start. OnDisable pooled every widget, so in the
        /// second case the list stays empty until a clipping pass runs.
        /// </summary>
        void OnEnable()
        {
            if (_scrollWhenEnable)
            {
                UpdateClipping();
                if (scrollRect.normalizedPosition != _scrollWhenEnablePos)
                {
                    _scrollRect.normalizedPosition = _scrollWhenEnablePos;
                }
                _scrollWhenEnable = false;
            }
            else
            {
                _contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);
                if (_aligment == Aligment.Top && _scrollRect.normalizedPosition != Vector2.up)
                {
                    _scrollRect.normalizedPosition = Vector2.up;
                }
                else if (_aligment != Aligment.Top && _scrollRect.normalizedPosition != Vector2.zero)
                {
                    _scrollRect.normalizedPosition = Vector2.zero;
                }
            }
        }

        /// <summary>
        /// All widgets return to the pool and the indices reset to the start item, so a later
        /// refill begins at the start rather than the old scroll position.
        /// </summary>
        void OnDisable()
        {
            while (_currentVisible.Count > 0)
            {
                PoolWidget(_currentVisible[0]);
            }

            _contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 0);

            if (_aligment == Aligment.Bottom)
            {
                _topVisibleIdx = _bottomVisibleIdx = Mathf.Max(0, _data.Count - 1);
            }
            else
            {
                _topVisibleIdx = _bottomVisibleIdx = 0;
            }
        }

        private void UpdateScroll(Vector2 scrollPos)
        {
            UpdateClipping();
        }


        /// <summary>
        /// Repositions the shown widgets after fromId when its height may have changed. In Top
        /// alignment each next widget goes at the previous y minus the previous height and spacing;
        /// for example, y -100, height 40 and spacing 10 gives -150. Clipping then runs.
        /// </summary>
        void UpdateItemsLayout(int fromId)
        {
            if (fromId >= _topVisibleIdx && fromId <= _bottomVisibleIdx &&
                fromId - _topVisibleIdx < _currentVisible.Count && fromId < _data.Count)
            {
                int offset = fromId - _topVisibleIdx;
                if (_aligment == Aligment.Top)
                {
                    for (int i = offset + 1; i < _currentVisible.Count; i++)
                    {
                        RectTransform prev = _currentVisible[i - 1].rectTransfrom;
                        _currentVisible[i].rectTransfrom.anchoredPosition = new Vector2(
                            _currentVisible[i].rectTransfrom.anchoredPosition.x,
                            prev.anchoredPosition.y - _currentVisible[i - 1].GetHeight() - _spacing);
                    }

                    UpdateClipping();
                    return;
                }

                // In Bottom alignment y is a widget's bottom edge. Item 0 keeps its y when it is
                // first shown; any other first-shown item moves down by spacing plus its height.
                // Otherwise the widget goes below the previous one: the previous y minus spacing
                // minus its own height.
                float height;
                if (offset == 0)
                {
                    if (fromId == 0)
                    {
                        height = _currentVisible[offset].rectTransfrom.anchoredPosition.y;
                    }
                    else
                    {
                        height = _currentVisible[offset].rectTransfrom.anchoredPosition.y - _spacing -
                                 _currentVisible[offset].GetHeight();
                    }
                }
                else
                {
                    height = _currentVisible[offset - 1].rectTransfrom.anchoredPosition.y - _spacing -
                             _currentVisible[offset].GetHeight();
                }

                // Walks down to the last shown widget, lowering y each step by the next widget's
                // height and the spacing.
                for (int i = offset; i <= _bottomVisibleIdx - _topVisibleIdx; i++)
                {
                    _currentVisible[i].rectTransfrom.anchoredPosition = new Vector2(
                        _currentVisible[i].rectTransfrom.anchoredPosition.x, height);
                    if (i == _bottomVisibleIdx - _topVisibleIdx)
                    {
                        break;
                    }

                    height -= _currentVisible[i + 1].GetHeight() + _spacing;
                }

                // With a single shown widget in Bottom alignment, ResetScrollRect disables the
                // ScrollRect for 0.2 seconds.
                if (_currentVisible.Count == 1 && _aligment == Aligment.Bottom)
                {
                    StartCoroutine(ResetScrollRect());
                }
            }
        }

        private IEnumerator ResetScrollRect()
        {
            scrollRect.enabled = false;
            yield return new WaitForSeconds(.2f);
            scrollRect.enabled = true;
        }

        /// <summary>
        /// Skipped while disabled or inactive; SetData then defers the pass to OnEnable.
        /// </summary>
        public void UpdateClipping()
        {
            if (!enabled || !gameObject.activeInHierarchy)
            {
                return;
            }

            if (_aligment == Aligment.Bottom)
            {
                UpdateClippingBottomAligment();
            }
            else
            {
                UpdateClippingTopAligment();
            }
        }

        /// <summary>
        /// Distances are measured downward from the content's top edge, so a widget at y = -d is d
        /// below it. height is the distance to just above the first shown widget, including its
        /// gap, and bottomHeight is the distance to just below the last one, including its gap. The
        /// steps run in this order: pool widgets above the window, pool widgets below it, add
        /// widgets upward, shift everything if items went above the content top, add widgets
        /// downward, then resize the content.
        /// </summary>
        private void UpdateClippingTopAligment()
        {
            if (_data.Count == 0)
            {
                return;
            }

            bool somethingChanged = false;

            float height = 0;

            float bottomHeight = 0;

            if (_currentVisible.Count > 0)
            {
                height = -_currentVisible[0].rectTransfrom.anchoredPosition.y;
                if (_topVisibleIdx == 0)
                {
                    height -= _topOffset;
                }
                else
                {
                    height -= _spacing;
                }

                bottomHeight = -_currentVisible.Last()
                    .rectTransfrom.anchoredPosition.y + _currentVisible.Last().rectTransfrom.rect.height;
                if (_bottomVisibleIdx == _data.Count - 1)
                {
                    bottomHeight += _bottomOffset;
                }
                else
                {
                    bottomHeight += _spacing;
                }
            }

            float posY;
            float posYBottom;
            // Content scrolled down by d has anchoredPosition.y = d, so the window spans d to d
            // plus the viewport height, widened by 10. For example, d 200 and viewport 500 give
            // 190 to 710.
            posY = _contentRectTransform.anchoredPosition.y - 10;
            posYBottom = _contentRectTransform.anchoredPosition.y + _scrollRect.viewport.rect.height + 10;

            for (int i = 0; i < _currentVisible.Count; i++)
            {
                IScrollElementWidget widget = _currentVisible[i];

                float widgetHeight = widget.rectTransfrom.rect.height + (_topVisibleIdx == 0 ? _topOffset : _spacing);

                // A widget whose span, including the gap above it, ends above posY is pooled and
                // height moves past it. For example, height 0 and 80 + 10 against posY 190 pools
                // it and makes height 90.
                if (height + widgetHeight < posY)
                {
                    height += widgetHeight;
                    // Breaking before the removal keeps the last data item shown.
                    if (topVisibleIdx >= data.Count - 1)
                    {
                        break;
                    }

                    ++_topVisibleIdx;
                    // i-- makes up for PoolWidget removing element i, so the next widget is
                    // checked at the same position.
                    IScrollElementWidget removed = _currentVisible[i--];
                    PoolWidget(removed);
                    somethingChanged = true;
                }
                else
                {
                    break;
                }
            }

            for (int i = _currentVisible.Count - 1; i >= 0; i--)
            {
                IScrollElementWidget currentWidget = _currentVisible[i];

                float widgetHeight = currentWidget.rectTransfrom.rect.height +
                                     (_bottomVisibleIdx == _data.Count - 1 ? _bottomOffset : _spacing);

                // A widget whose top, bottomHeight minus its height and gap, lies below the window
                // bottom is pooled from the end.
                if (bottomHeight - widgetHeight > posYBottom)
                {
                    bottomHeight -= widgetHeight;
                    _bottomVisibleIdx--;
                    PoolWidget(currentWidget);
                    somethingChanged = true;
                }
                else
                {
                    break;
                }
            }

            // Adds items above the first shown widget while the gap above it reaches into the
            // window. The first widget from an empty list gets a positive y here, and the shift
            // below corrects it.
            while (height > posY)
            {
                if (_topVisibleIdx == 0 && _currentVisible.Count > 0)
                {
                    break;
                }

                if (_currentVisible.Count > 0)
                {
                    _topVisibleIdx--;
                }

                if (_topVisibleIdx < 0 || _topVisibleIdx > _data.Count - 1)
                {
                    break;
                }

                IScrollElementWidget currentWidget = GetWidget(_data[_topVisibleIdx], _topVisibleIdx);

                height -= currentWidget.GetHeight();
                currentWidget.rectTransfrom.anchoredPosition = Vector2.down * height;

                if (_topVisibleIdx == 0)
                {
                    height -= _topOffset;
                    bottomHeight += _spacing;
                }
                else
                {
                    height -= _spacing;
                }

                _currentVisible.Insert(0, currentWidget);

                if (onTopReached != null && _topVisibleIdx == _topReachedElementsThreshold)
                {
                    onTopReached.Invoke();
                }

                somethingChanged = true;
            }

            // A negative height means widgets were placed above the content top, for example when
            // the first widget is created from an empty list, so every widget moves down and the
            // bottom bounds follow. For example, height 80 and top offset 10 leave height at -90,
            // and the widget moves from y 80 to -10.
            if (height < 0)
            {
                // Something wrong with content size
                Vector2 offset = Vector2.up * -height;

                foreach (IScrollElementWidget widget in _currentVisible)
                {
                    widget.rectTransfrom.anchoredPosition -= offset;
                }

                bottomHeight += offset.y;
                posYBottom += offset.y;

                somethingChanged = true;
            }

            // Adds items below until bottomHeight covers the window bottom. Each widget is placed
            // at bottomHeight, which then grows by its height and the following gap, which is the
            // bottom offset after the last item.
            while (bottomHeight < posYBottom)
            {
                if (_bottomVisibleIdx >= _data.Count - 1 && _currentVisible.Count > 0)
                {
                    break;
                }

                if (_currentVisible.Count > 0)
                {
                    _bottomVisibleIdx++;
                }

                if (_bottomVisibleIdx < 0 || _bottomVisibleIdx > _data.Count - 1)
                {
                    break;
                }

                // Reached only when the top fill created nothing, so the top offset is reserved
                // above item 0.
                if (_bottomVisibleIdx == 0)
                {
                    bottomHeight += _topOffset;
                }

                IScrollElementWidget currentWidget = GetWidget(_data[_bottomVisibleIdx], _bottomVisibleIdx);
                currentWidget.rectTransfrom.anchoredPosition = Vector2.down * bottomHeight;
                bottomHeight += currentWidget.GetHeight() +
                                (_bottomVisibleIdx == _data.Count - 1 ? _bottomOffset : _spacing);
                _currentVisible.Add(currentWidget);

                if (onBottomReached != null && _bottomVisibleIdx == _data.Count - _bottomReachedElementsThreshold - 1)
                {
                    onBottomReached.Invoke();
                }

                somethingChanged = true;
            }

            if (somethingChanged)
            {
                // The content ends just below the lowest created widget, so it grows as scrolling
                // down creates more items. Its size is written only when widgets were added,
                // pooled or shifted.
                _contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, bottomHeight);
            }
        }

        /// <summary>
        /// Mirrors the Top pass with the content anchored at its bottom edge and y measured upward.
        /// height is the distance to just above the topmost shown widget, including its gap, and
        /// bottomHeight is the distance to just below the lowest one, minus its gap. Widgets are
        /// pooled at both ends, then filled downward first, shifted up if they went below the
        /// content bottom, then filled upward. Finally the content height is set to height.
        /// </summary>
        private void UpdateClippingBottomAligment()
        {
            if (_data.Count == 0)
            {
                return;
            }

            bool somethingChanged = false;

            float height = 0;

            float bottomHeight = 0;

            if (_currentVisible.Count > 0)
            {
                height = _currentVisible[0].rectTransfrom.anchoredPosition.y + _currentVisible[0].rectTransfrom.sizeDelta.y;
                if (_topVisibleIdx == 0)
                {
                    height += _topOffset;
                }
                else
                {
                    height += _spacing;
                }

                bottomHeight = _currentVisible.Last().rectTransfrom.anchoredPosition.y;
                if (_bottomVisibleIdx == _data.Count - 1)
                {
                    bottomHeight -= _bottomOffset;
                }
                else
                {
                    bottomHeight -= _spacing;
                }
            }

            float posY;
            float posYBottom;
            // Scrolling to see items higher up moves the content down, so the window spans -y to
            // -y plus the viewport height above the content bottom, widened by 10.
            posY = -_contentRectTransform.anchoredPosition.y + _scrollRect.viewport.rect.height + 10;
            posYBottom = -_contentRectTransform.anchoredPosition.y - 10;

            for (int i = 0; i < _currentVisible.Count; i++)
            {
                IScrollElementWidget widget = _currentVisible[i];
                
                float widgetHeight = widget.rectTransfrom.rect.height + (_topVisibleIdx == 0 ? _topOffset : _spacing);
                // A top widget is pooled when its lower edge, height minus its span and gap, still
                // lies above posY.
                if (height - widgetHeight > posY)
                {
                    height -= widgetHeight;
                    ++_topVisibleIdx;
                    IScrollElementWidget removed = _currentVisible[i--];
                    PoolWidget(removed);
                    somethingChanged = true;
                }
                else
                {
                    break;
                }
            }

            for (int i = _currentVisible.Count - 1; i >= 0; i--)
            {
                IScrollElementWidget currentWidget = _currentVisible[i];

                float widgetHeight = currentWidget.rectTransfrom.rect.height +
                                     (_bottomVisibleIdx == _data.Count - 1 ? _bottomOffset : _spacing);

                if (bottomHeight + widgetHeight < posYBottom)
                {
                    bottomHeight += widgetHeight;
                    // Breaking when index 0 is reached keeps data item 0 shown.
                    if (_bottomVisibleIdx == 0)
                    {
                        break;
                    }

                    _bottomVisibleIdx--;
                    PoolWidget(currentWidget);
                    somethingChanged = true;
                }
                else
                {
                    break;
                }
            }

            // Adds items below the lowest shown widget while bottomHeight is above the window
            // bottom. Each new widget's bottom edge sits at bottomHeight minus its height.
            while (bottomHeight > posYBottom)
            {
                if (_bottomVisibleIdx >= _data.Count - 1 && _currentVisible.Count > 0)
                {
                    break;
                }

                if (_currentVisible.Count > 0)
                {
                    _bottomVisibleIdx++;
                }

                if (_bottomVisibleIdx < 0 || _bottomVisibleIdx > _data.Count - 1)
                {
                    break;
                }

                if (_bottomVisibleIdx == 0)
                {
                    bottomHeight -= _topOffset;
                }

                IScrollElementWidget currentWidget = GetWidget(_data[_bottomVisibleIdx], _bottomVisibleIdx);

                bottomHeight -= currentWidget.GetHeight();
                currentWidget.rectTransfrom.anchoredPosition = Vector2.up * bottomHeight;

                if (_bottomVisibleIdx == _data.Count - 1)
                {
                    bottomHeight -= _bottomOffset;
                }
                else
                {
                    bottomHeight -= _spacing;
                }

                // For the first widget from an empty list, the gap that will sit above it is added
                // to height, which is still 0.
                if (_currentVisible.Count == 0)
                {
                    height += _spacing;
                }

                _currentVisible.Add(currentWidget);

                if (onBottomReached != null && _bottomVisibleIdx == _data.Count - _bottomReachedElementsThreshold - 1)
                {
                    onBottomReached.Invoke();
                }

                somethingChanged = true;
            }

            // A negative bottomHeight means widgets were placed below the content bottom, so all
            // of them move up and height follows. For example, a height of 80 with offsets and
            // spacing of 10 moves the widget from -80 to 10 and makes height 100.
            if (bottomHeight < 0)
            {
                // Something wrong with content size
                Vector2 offset = Vector2.up * -bottomHeight;

                foreach (IScrollElementWidget widget in _currentVisible)
                {
                    widget.rectTransfrom.anchoredPosition += offset;
                }

                height += -bottomHeight;

                somethingChanged = true;
            }

            // Adds items above while height is below the window top. Each new widget's bottom edge
            // sits at height, which then rises by its height and the gap above it, which is the
            // top offset for item 0.
            while (height < posY)
            {
                if (_topVisibleIdx == 0 && _currentVisible.Count > 0)
                {
                    break;
                }

                if (_currentVisible.Count > 0)
                {
                    _topVisibleIdx--;
                }

                if (_topVisibleIdx < 0 || _topVisibleIdx > _data.Count - 1)
                {
                    break;
                }

                IScrollElementWidget currentWidget = GetWidget(_data[_topVisibleIdx], _topVisibleIdx);
                currentWidget.rectTransfrom.anchoredPosition = Vector2.up * height;

                float currentWidgetHeight = currentWidget.GetHeight() + (_topVisibleIdx == 0 ? _topOffset : _spacing);
                height += currentWidgetHeight;
                _currentVisible.Insert(0, currentWidget);

                if (onTopReached != null && _topVisibleIdx == _topReachedElementsThreshold)
                {
                    onTopReached.Invoke();
                }

                somethingChanged = true;
            }

            if (somethingChanged)
            {
                // The content ends just above the topmost created widget, so it grows as scrolling
                // up creates more items.
                _contentRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
            }
        }

        /// <summary>
        /// Reuses a pooled widget of the item's type or instantiates one, then records the data
        /// index and applies the data.
        /// </summary>
        private IScrollElementWidget GetWidget(IScrollElementData data, int index = -1)
        {
            IScrollElementWidget widget = GetWidgetFromPool(data.type);
            if (widget == null)
            {
                widget = CreateNewWidget(data);
            }

            widget.index = index;
            widget.SetupData(data);
            return widget;
        }

        private IScrollElementWidget CreateNewWidget(IScrollElementData data)
        {
            foreach (IScrollElementWidget element in _elementsPrefabs)
            {
                if (element.type == data.type)
                {
                    IScrollElementWidget w = Instantiate(element, _contentRectTransform);
                    ResetWidgetPosition(w);
                    w.onClicked = OnElementClicked;
                    return w;
                }
            }

            return null;
        }

        private void OnElementClicked(IScrollElementData data)
        {
            if (onElementClicked != null)
            {
                onElementClicked.Invoke(data);
            }
        }

        /// <summary>
        /// Pins the widget's vertical anchors and pivot to the same edge as the content, so its y
        /// is measured the way the clipping passes expect. A widget whose pivot x is above 0.9 is
        /// also anchored to the right edge.
        /// </summary>
        private void ResetWidgetPosition(IScrollElementWidget widget)
        {
            if (_aligment == Aligment.Bottom)
            {
                widget.rectTransfrom.anchorMin = new Vector2(widget.rectTransfrom.anchorMin.x, 0);
                widget.rectTransfrom.anchorMax = new Vector2(widget.rectTransfrom.anchorMax.x, 0);
                widget.rectTransfrom.pivot = new Vector2(widget.rectTransfrom.pivot.x, 0);
            }
            else
            {
                widget.rectTransfrom.anchorMin = new Vector2(widget.rectTransfrom.anchorMin.x, 1);
                widget.rectTransfrom.anchorMax = new Vector2(widget.rectTransfrom.anchorMax.x, 1);
                widget.rectTransfrom.pivot = new Vector2(widget.rectTransfrom.pivot.x, 1);
            }

            if (widget.rectTransfrom.pivot.x > .9f)
            {
                widget.rectTransfrom.anchorMin = new Vector2(1, widget.rectTransfrom.anchorMin.y);
                widget.rectTransfrom.anchorMax = new Vector2(1, widget.rectTransfrom.anchorMax.y);
            }
        }

        /// <summary>
        /// Takes the first pooled widget of the type, moves it under this content (needed when the
        /// pool is shared), activates it and rebinds its click handler. It is removed from the pool
        /// only as the method returns, so the loop never continues after the list changes.
        /// </summary>
        private IScrollElementWidget GetWidgetFromPool(string type)
        {
            _pool.RemoveAll(x => x == null);
            foreach (IScrollElementWidget widget in _pool)
            {
                if (widget.type == type)
                {
                    if (widget.transform.parent != _contentRectTransform)
                    {
                        widget.transform.SetParent(_contentRectTransform);
                    }

                    widget.gameObject.SetActive(true);
                    ResetWidgetPosition(widget);
                    widget.onClicked = OnElementClicked;
                    _pool.Remove(widget);
                    return widget;
                }
            }

            return null;
        }

        /// <summary>
        /// Deactivates the widget and moves it from the shown list to the pool; the Contains check
        /// keeps a shared pool free of duplicates. Callers adjust the visible indices themselves.
        /// </summary>
        private void PoolWidget(IScrollElementWidget widget)
        {
            _currentVisible.Remove(widget);
            widget.gameObject.SetActive(false);
            if (!this._pool.Contains(widget))
            {
                this._pool.Add(widget);
            }
        }
    }
}
