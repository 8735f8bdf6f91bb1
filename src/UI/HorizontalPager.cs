/*
 * Turns a ScrollRect into a horizontal pager by laying each content child side by side, one
 * viewport width apart, and then snapping the content to a whole page. A drag stores its start
 * position and time, and the end of the drag turns these into a velocity that picks the nearest
 * page or a neighbouring page. Buttons, index-view toggles and the currentPage setter all go
 * through ScrollTo. Every route sets a target that Update lerps toward, and notifies the index
 * view, onPageChanged and the button visibility. Awake must read the viewport size before OnEnable
 * lays out the pages, and Start then applies the default page and later turns on clipping of
 * off-screen children.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Kiss.Utils;
using System.Collections;
using Mellemex.Utils;
using UnityEngine.Events;

namespace Kiss.UI {
    [RequireComponent(typeof(ScrollRect))]
    public class HorizontalPager : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler {

        /// <summary>
        /// Start reads this value: First and Last jump there without animation, and Unused leaves
        /// the position alone. Setting currentPage switches it to Unused.
        /// </summary>
        public enum DefaultPosition {
            First, 
            Last,
            Unused,
        }

        /// <summary>
        /// Raised with the target page as soon as a move is chosen, before the lerp reaches it.
        /// </summary>
        public event Action<int> onPageChanged;

        public DefaultPosition defaultPosition;
        public IPagerIndexView pageIndexView;

        public UnityEngine.UI.Button nextButton;
        public UnityEngine.UI.Button prevButton;

        /// <summary>
        /// When true, UpdatePagesLayout gives every page and the content the viewport height.
        /// </summary>
        public bool verticalFitter;

        private ScrollRect _scrollRect;
        private Vector3 _startPosition;
        private DateTime _startTime;

        /// <summary>
        /// Set only in Awake from the viewport size. Every conversion between page index and offset
        /// divides or multiplies by it.
        /// </summary>
        private float _pageWidth;
        private float _pageHeight;
        private int _pageCount;

        /// <summary>
        /// While the flag is set, Update moves the content toward _lerpValue. OnDrag clears it so
        /// the user's drag is not overridden.
        /// </summary>
        private bool _shouldLerp;
        private Vector3 _lerpValue;
        
        /// <summary>
        /// Used as the Lerp fraction per second. At 60 fps, 7.5 * 0.0167 ≈ 0.125 of the remaining
        /// distance is covered each frame.
        /// </summary>
        public float lerpCoefficient = 7.5f;
        public float lerpDistanceEpsilon = 0.0005f;
        /// <summary>
        /// Compared against Velocity, which is in anchored units per millisecond.
        /// </summary>
        public float velocityThreshold = 1.0f;
        public bool enableClipping = true;

        /// <summary>
        /// Reuses the baseline from the last drag. Long after a drag, or with no drag yet, the
        /// velocity is near zero, so this usually rounds to the nearest page.
        /// </summary>
        public int currentPage {
            get {
                if (_scrollRect == null) {
                    return 0;
                }

                Vector3 currentPosition = _scrollRect.content.anchoredPosition;
                float velocity = Velocity(currentPosition, DateTime.Now);
                float offset = FindProperPageOffset(currentPosition, velocity);
                return PositionToIndex(new Vector3(offset, 0));
            }
            // Shows the page on the index view and then scrolls there with animation.
            set {
                defaultPosition = DefaultPosition.Unused;
                pageIndexView.SetCurrentPage(value);
                ScrollTo(value);
            }
        }

        public ScrollRect scrollRect {
            get {
                return _scrollRect;
            }
        }

        public int pagesCount {
            get {
                return _pageCount;
            }
        }

        public void ScrollTo(int pageIdx) {
            pageIdx = Mathf.Clamp(pageIdx, 0, _pageCount);
            if (pageIndexView != null) {
                pageIndexView.SetCurrentPage(pageIdx);
            }

            if (onPageChanged != null) {
                onPageChanged(pageIdx);
            }

            UpdateButtons(pageIdx);
            // Target x is the page's negated left edge: page 2 with width 400 gives -800. The
            // current y is kept.
            _lerpValue = new Vector3(-pageIdx * _pageWidth, _scrollRect.content.anchoredPosition.y);
            _shouldLerp = true;
        }

        [ContextMenu("UpdatePagesLayout")]
        public void UpdatePagesLayout() {

            Debug.Log("[HorizontalPager] Update pages layout");

            int pageCounter = 0;
            // Each child gets a left anchor and a left pivot, so anchoredPosition.x is its left
            // edge. Page i starts at i * width, and inactive children are counted too.
            foreach (RectTransform page in _scrollRect.content) {
                page.anchorMax = new Vector2(0, page.anchorMax.y);
                page.anchorMin = new Vector2(0, page.anchorMin.y);
                page.pivot = new Vector2(0, page.pivot.y);

                page.sizeDelta = new Vector2(_pageWidth, verticalFitter ? _pageHeight : page.sizeDelta.y);
                page.anchoredPosition = new Vector2(_pageWidth * pageCounter, page.anchoredPosition.y);  
                pageCounter++;
            }

            _pageCount = pageCounter;
            // Three pages of width 400 give a content width of 800, while the pages themselves
            // span 0 to 1200.
            _scrollRect.content.sizeDelta = new Vector2((_pageCount - 1) * _pageWidth, verticalFitter ? _pageHeight : _scrollRect.content.sizeDelta.y);

            if (pageIndexView != null) {
                pageIndexView.SetPagesCount(_pageCount);
                // currentPage works the index out from the content's present position.
                pageIndexView.SetCurrentPage(currentPage);
            }

        }

        /// <summary>
        /// Turns each child on only if its world rect overlaps the viewport by more than 0.01 on
        /// both axes, and turns off the rest.
        /// </summary>
        public void UpdateClipping() {

            float alfaThreshold = 0.01f;

            var viewportRect = _scrollRect.viewport.GetWorldRect();

            foreach (Transform child in _scrollRect.content)
            {
                var childWorldRect = (child as RectTransform).GetWorldRect();

                bool shouldBeActive = childWorldRect.xMax > viewportRect.xMin + alfaThreshold && childWorldRect.xMin < viewportRect.xMax - alfaThreshold &&
                    childWorldRect.yMax > viewportRect.yMin + alfaThreshold && childWorldRect.yMin < viewportRect.yMax - alfaThreshold;

                if (child.gameObject.activeSelf != shouldBeActive)
                {
                    child.gameObject.SetActive(shouldBeActive);
                }
            }

        }

        /// <summary>
        /// Baseline for Velocity and for the flick decision in FindProperPageOffset.
        /// </summary>
        public void OnBeginDrag(PointerEventData eventData) {
            _startPosition = _scrollRect.content.anchoredPosition;
            _startTime = DateTime.Now;
        }

        public void OnEndDrag(PointerEventData eventData) {

            Vector3 endPosition = _scrollRect.content.anchoredPosition;
            float velocity = Velocity(endPosition, DateTime.Now);
            // The offset decides both the reported page and the lerp target, so the two always
            // agree.
            float offset = FindProperPageOffset(endPosition, velocity);
            int pageIdx = PositionToIndex(new Vector3(offset, 0));

            if (pageIndexView != null) {
                pageIndexView.SetCurrentPage(pageIdx);
            }

            if (onPageChanged != null) {
                onPageChanged(pageIdx);
            }

            UpdateButtons(pageIdx);
            _lerpValue = new Vector3(offset, _scrollRect.content.anchoredPosition.y);
            _shouldLerp = true;

            // Stops the ScrollRect's own inertia so it does not fight the lerp.
            _scrollRect.velocity = new Vector2(0, 0);

        }

        public void OnDrag(PointerEventData eventData) {
            _shouldLerp = false;
        }

        private void Awake() {
            _scrollRect = GetComponent<ScrollRect>();
            _pageWidth = _scrollRect.viewport.rect.size.x;
            _pageHeight = _scrollRect.viewport.rect.size.y;
        }

        private void Start() {
            InitButtons();
            if (defaultPosition != DefaultPosition.Unused) {
                int pageIdx = 0;
                if (defaultPosition == DefaultPosition.Last) {
                    // _pageCount is already set, because OnEnable ran UpdatePagesLayout before
                    // Start.
                    pageIdx = _pageCount - 1;
                }
                pageIdx = Mathf.Clamp(pageIdx, 0, _pageCount);

                if (pageIndexView != null) {
                    pageIndexView.SetCurrentPage(pageIdx);
                }

                if (onPageChanged != null) {
                    onPageChanged(pageIdx);
                }

                UpdateButtons(pageIdx);
                // Jumps straight to the page with no lerp.
                _scrollRect.content.anchoredPosition = new Vector3(-pageIdx * _pageWidth, _scrollRect.content.anchoredPosition.y);
            }
            CoroutinesHost.StartCoroutine(DelayedClippingActivation());
        }
        
        void InitButtons()
        {
            if (prevButton != null)
            {
                // Clears listeners added from script so that repeated calls do not stack handlers.
                prevButton.onClick.RemoveAllListeners();
                prevButton.onClick.AddListener(() =>
                {
                    // Starts from the rounded current page, so a click during a lerp is counted
                    // from the page nearest the content's position.
                    int newPageIndex = currentPage - 1;
                    UpdateButtons(newPageIndex);
                    ScrollTo(newPageIndex);
                });
            }


            if (nextButton != null)
            {
                nextButton.onClick.RemoveAllListeners();
                nextButton.onClick.AddListener(() =>
                {
                    int newPageIndex = currentPage + 1;
                    UpdateButtons(newPageIndex);
                    ScrollTo(newPageIndex);
                });
            }
        }

        void UpdateButtons(int pageIdx)
        {
            if (prevButton != null)
                prevButton.gameObject.SetActive(pageIdx > 0);

            if (nextButton != null)
                nextButton.gameObject.SetActive(pageIdx != _pageCount - 1);
        }

        private void Update() {
            if (_shouldLerp) {
                // Lerping toward the target each frame gives an ease-out approach. Once the
                // content is within the epsilon it is set exactly and the loop stops.
                _scrollRect.content.anchoredPosition = Vector3.Lerp(_scrollRect.content.anchoredPosition, _lerpValue, lerpCoefficient * Time.deltaTime);
                if (Vector3.Distance(_scrollRect.content.anchoredPosition,_lerpValue) < lerpDistanceEpsilon) {
                    _scrollRect.content.anchoredPosition = _lerpValue;
                    _scrollRect.velocity = Vector2.zero;
                    _shouldLerp = false;
                }
            }
        }

        private void OnEnable() {
            UpdatePagesLayout();
            // Only a PagerTogglePanel reports presses. OnDisable removes the same handler.
            if (pageIndexView is PagerTogglePanel)
            {
                PagerTogglePanel togglePanel = (PagerTogglePanel)pageIndexView;
                togglePanel.onTogglePressed += OnTogglePressed;
            }
        }

        private void OnDisable() {
            if (pageIndexView is PagerTogglePanel)
            {
                PagerTogglePanel togglePanel = (PagerTogglePanel)pageIndexView;
                togglePanel.onTogglePressed -= OnTogglePressed;
            }
        }

        void OnTogglePressed(int toggle)
        {
            // Skips the set when the page is already current, since the setter always starts a new
            // scroll.
            if (currentPage != toggle)
            {
                currentPage = toggle;
            }
        }
        
        /// <summary>
        /// A slow drag, or one longer than a page, snaps to the nearest page. Otherwise the flick
        /// moves one page from where the drag began: with width 400, going from 0 to -150 in 100 ms
        /// gives a velocity of -1.5, which lands on page 1 at -400. The same drag over 300 ms gives
        /// -0.5, and -150/400 rounds to page 0.
        /// </summary>
        private float FindProperPageOffset(Vector3 currentPosition, float velocity) {
            bool toRight = velocity < 0;
            Vector3 displacement = currentPosition - _startPosition;
            if (Mathf.Abs(velocity) < velocityThreshold || Mathf.Abs(displacement.x) > _pageWidth) {
                return FindClosestPageOffset(currentPosition);
            } else {
                if (toRight) {
                    return FindRightPageOffset(_startPosition);
                } else {
                    return FindLeftPageOffset(_startPosition);
                }
            }
        }

        private float FindRightPageOffset(Vector3 currentPosition) {
            int pageIndex = PositionToIndex(currentPosition);
            // Clamped so that a flick past the last page stays on it.
            int nextPageIndex = Math.Min(pageIndex + 1, _pageCount - 1);
            return IndexToStartingPosition(nextPageIndex);
        }

        private float FindLeftPageOffset(Vector3 currentPosition) {
            int pageIndex = PositionToIndex(currentPosition);
            int nextPageIndex = Math.Max(pageIndex - 1, 0);
            return IndexToStartingPosition(nextPageIndex);
        }

        /// <summary>
        /// Clamps the rounded index into 0 to _pageCount - 1 before turning it back into an offset.
        /// </summary>
        private float FindClosestPageOffset(Vector3 currentPosition) {
            int pageIndex = PositionToIndex(currentPosition);
            int maxPageIndex = pageIndex;
            if (pageIndex > _pageCount - 1) {
                maxPageIndex = _pageCount - 1;
            } else if (pageIndex < 0) {
                maxPageIndex = 0;
            }
            return IndexToStartingPosition(maxPageIndex);
        }

        private IEnumerator DelayedClippingActivation()
        {
            // enableClipping is read once, after this wait. From then on every scroll change
            // re-runs UpdateClipping.
            yield return new WaitForSeconds(0.1f);
            if (!enableClipping)
            { yield break; }
            _scrollRect.onValueChanged.AddListener((_) =>
            {
                UpdateClipping();
            });
            UpdateClipping();
        }

        /// <summary>
        /// Only the x displacement counts. The result is in units per millisecond, and it is
        /// negative when the content moved left.
        /// </summary>
        private float Velocity(Vector3 endPosition, DateTime endTime) {
            Vector3 displacement = endPosition - _startPosition;
            TimeSpan duration = endTime - _startTime;
            return displacement.x / (float) duration.TotalMilliseconds;
        }

        /// <summary>
        /// Content offsets are negative, so the index is the negated rounded ratio: -820 / 400 =
        /// -2.05, which rounds to -2 and gives page 2.
        /// </summary>
        private int PositionToIndex(Vector3 position) {
            float fIndex = position.x / _pageWidth;
            return -Mathf.RoundToInt(fIndex);
        }

        private float IndexToStartingPosition(int pageIndex) {
            return -pageIndex * _pageWidth;
        }

    }
}
