/*
 * Lines its child rects up side by side, one group-width apart, and slides them so the current
 * page sits at x = 0. It also eases the group's height toward the current page's height. Both
 * eases run in Update with Lerp and stop once the remaining gap is no more than one frame's step.
 * Initialize must run again whenever children are added or removed, since the page list is built
 * only there.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI {
    public class LineGroup : MonoBehaviour {
        private uint _currentPage;

        [SerializeField]
        private float _swapSpeed = 1f;

        [SerializeField]
        private float _resizeSpeed = 1f;

        private List<RectTransform> _pages = new List<RectTransform>();

        private RectTransform _groupRect;
        public RectTransform groupRect {
            get {
                if (_groupRect == null) {
                    _groupRect = GetComponent<RectTransform>();
                }
                return _groupRect;
            }
        }

        private LayoutElement _layout;
        public LayoutElement layout {
            get {
                if(_layout == null) {
                    _layout = GetComponent<LayoutElement>();
                }

                return _layout;
            }
        }
        

        /// <summary>
        /// Ids at or beyond the page count are ignored, and the current page stays as it was.
        /// </summary>
        public void SetPage(uint id) {
            if(id < _pages.Count && id >= 0) {
                _currentPage = id;
            }
        }

        public void Initialize() {
            _pages.Clear();

            foreach (Transform child in transform) {
                _pages.Add(child.GetComponent<RectTransform>());
            }

            for (int i = 0; i < _pages.Count; i++) {
                // Pages are spread as if page 0 were current: with width 300, page 2 starts at x =
                // 600.
                _pages[i].anchoredPosition = new Vector2(i * groupRect.rect.width, _pages[i].anchoredPosition.y);
            }
        }

        private void Start() {
            Initialize();
        }

        void Update() {
            MovePages();
            ResizeLine();
        }

        private void MovePages() {
            for (int i = 0; i < _pages.Count; i++) {
                // i is int and _currentPage is uint, so the subtraction is done as long and stays
                // negative for pages left of the current one; with width 300 and current page 2,
                // page 0 heads for -600.
                if (Mathf.Abs(_pages[i].anchoredPosition.x - ((i - _currentPage) * groupRect.rect.width)) > Time.deltaTime * _swapSpeed) {
                    _pages[i].anchoredPosition = new Vector2(Mathf.Lerp(_pages[i].anchoredPosition.x, (i - _currentPage) * groupRect.rect.width, Time.deltaTime * _swapSpeed), _pages[i].anchoredPosition.y);
                }
            }
        }

        private void ResizeLine() {
            if(_pages.Count == 0) {
                return;
            }

            // An inactive current page counts as height 0, which collapses the group.
            float h = _pages[(int)_currentPage].gameObject.activeInHierarchy ? _pages[(int)_currentPage].rect.height : 0;
            if (Mathf.Abs(groupRect.rect.height - h) > Time.deltaTime * _resizeSpeed) {
                var newSize = Mathf.Lerp(groupRect.rect.height, h, Time.deltaTime * _resizeSpeed);
                groupRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newSize);

                // The LayoutElement's minHeight is kept equal so a parent layout gives the group
                // the same height.
                if(layout != null) {
                    layout.minHeight = newSize;
                }
            }
        }
    }
}
