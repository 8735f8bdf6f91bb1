/*
 * Base for popups that slide down from the top of the screen. The visible flag is only a target:
 * each Update eases the RectTransform's anchored y toward 0 when shown or toward the rect height
 * when hidden. The CanvasGroup alpha fades with that offset, and the object is deactivated once
 * hidden. On Start the popup moves itself under a "Popups" container on the "TopUICanvas" object
 * and onto the "TopUI" layer. Drag events let the user push it upward; at drag end a quick upward
 * swipe or a drag past half its height hides it and sends a statistics event.
 */
using Kiss.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Kiss.UI
{
    [RequireComponent(typeof(CanvasGroup))]
    public class IHeaderPopup : ValidateMonoBehaviour
    {
        /// <summary>
        /// Lerp factor per second used by Update; larger values make the slide faster.
        /// </summary>
        [SerializeField]
        private float _collapsingSpeedCoef = 10f;

        /// <summary>
        /// A swipe counts as fast only if it ends within this many seconds of the drag start.
        /// </summary>
        [SerializeField]
        private float _collapseSwipeMaxTime = 0.6f;

        /// <summary>
        /// Minimum upward pointer travel, in screen units, for a fast swipe.
        /// </summary>
        [SerializeField]
        private float _collapseSwipeMinOffset = 20f;

        /// <summary>
        /// Must be assigned: Awake subscribes to its three drag events without a null check.
        /// </summary>
        [SerializeField]
        protected DragEventsHandler _dragEventsHandler;

        protected RectTransform _rectTransform;
        protected CanvasGroup _canvasGroup;
        protected bool _visible;
        protected float _collapseDragBeginTime;
        protected bool _isCollapseDragging;
        /// <summary>
        /// Popup y minus pointer y at drag start, so the popup keeps its offset to the cursor
        /// instead of jumping to it.
        /// </summary>
        protected float _collapseDragOffsetToCursor;
        protected float _collapseDragBeginPos;

        /// <summary>
        /// Setting true activates the object at once. Setting false leaves it active so Update can
        /// animate the slide-out and deactivate it afterwards.
        /// </summary>
        protected virtual bool visible
        {
            get { return _visible; }
            set
            {
                if (value)
                {
                    gameObject.SetActive(true);
                }

                _visible = value;
            }
        }

        protected RectTransform popupsContainer
        {
            get
            {
                // Looked up by name on every access, which here is only from Start.
                var mainCanvasObj = GameObject.Find("TopUICanvas");
                if (mainCanvasObj == null)
                {
                    Debug.LogError("Room popups: can't find main canvas object on scene!");
                    return null;
                }

                var popupsCont = mainCanvasObj.transform.Find("Popups") as RectTransform;
                if (popupsCont == null)
                {
                    // A missing container is created and stretched over the whole canvas: anchors
                    // span 0 to 1, with zero size delta and zero anchored position.
                    popupsCont = (new GameObject("Popups", typeof(RectTransform))).GetComponent<RectTransform>();
                    popupsCont.SetParent(mainCanvasObj.transform, false);
                    popupsCont.anchorMin = new Vector2(0f, 0f);
                    popupsCont.anchorMax = new Vector2(1f, 1f);
                    popupsCont.sizeDelta = new Vector2(0f, 0f);
                    popupsCont.anchoredPosition = new Vector2(0f, 0f);
                }
                return popupsCont;
            }
        }

        #region MonoBehaviour

        protected void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
            _canvasGroup = GetComponent<CanvasGroup>();

            _dragEventsHandler.onBeginDrag.AddListener(OnCollapseBeginDrag);
            _dragEventsHandler.onDrag.AddListener(OnCollapseDrag);
            _dragEventsHandler.onEndDrag.AddListener(OnCollapseEndDrag);
        }

        protected void Start()
        {
            // With worldPositionStays set to false, the popup keeps its local anchors and offsets
            // relative to the container.
            transform.SetParent(popupsContainer, false);
            gameObject.SetLayerRecursively(LayerMask.NameToLayer("TopUI"));
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        protected void Update()
        {
            // Target y: 0 when shown, the full rect height when hidden (pushed up by its own
            // height).
            float hight = visible ? 0 : _rectTransform.rect.height;
            // Eases toward the target while the position differs and no drag is active.
            // Deactivation is reached only through the else branch, so it waits until the target
            // is hit exactly or a drag is in progress.
            if (!_rectTransform.anchoredPosition.y.Equals(hight) && !_isCollapseDragging)
            {
                // Covers deltaTime times the coefficient of the remaining distance each frame; at
                // 0.016 s and coefficient 10 that is 16% per frame.
                _rectTransform.anchoredPosition = Vector2.Lerp(_rectTransform.anchoredPosition, new Vector2(_rectTransform.anchoredPosition.x, hight), Time.deltaTime * _collapsingSpeedCoef);
            }
            else if (gameObject.activeSelf && !visible)
            {
                gameObject.SetActive(false);
            }

            // Alpha falls linearly with the offset: with height 200, y 0 gives 1, y 50 gives 0.75
            // and y 200 gives 0. Clamp01 keeps negative or overshooting values in range.
            _canvasGroup.alpha = 1f - Mathf.Clamp01(_rectTransform.anchoredPosition.y / _rectTransform.rect.height);
        }

        public void OnCollapseBeginDrag(PointerEventData eventData)
        {
            // Records the start state used by OnCollapseDrag and OnCollapseEndDrag; the flag also
            // stops Update from fighting the drag.
            _collapseDragOffsetToCursor = _rectTransform.anchoredPosition.y - eventData.position.y;
            _isCollapseDragging = true;
            _collapseDragBeginTime = Time.time;
            _collapseDragBeginPos = eventData.position.y;
        }

        public void OnCollapseDrag(PointerEventData eventData)
        {
            // Clamped at 0, so the popup can be dragged upward but never below its shown position.
            float desierdYPosition = Mathf.Max(eventData.position.y + _collapseDragOffsetToCursor, 0f);
            _rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, desierdYPosition);
        }

        public virtual void OnCollapseEndDrag(PointerEventData eventData)
        {
            // Screen y grows upward, so this is true for a drag that lasted under 0.6 s and moved
            // the pointer up by more than 20 units.
            bool isFastSwipe = Time.time - _collapseDragBeginTime < _collapseSwipeMaxTime && eventData.position.y - _collapseDragBeginPos > _collapseSwipeMinOffset;
            // With height 200, releasing the popup above y 100 hides it regardless of speed.
            bool isSlowSwipe = _rectTransform.anchoredPosition.y > _rectTransform.rect.height * 0.5f;
            // Any other release keeps it visible, and Update eases it back to y 0.
            visible = !(isFastSwipe || isSlowSwipe);
            _isCollapseDragging = false;
            if (!visible)
            {
                Statistic.Send(Statistics.LogKeys.headerPopupCloseClick, GetType().Name, string.Empty);
            }
        }

        #endregion
    }
}
