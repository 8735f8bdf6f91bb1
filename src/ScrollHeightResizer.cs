/*
 * Makes a scroll view take the height of the pager page being shown. It snaps to page 0 at start
 * and eases toward each new page after the pager reports a change. The page-change handler only
 * records the target page, and Update does the easing until the gap is under one unit.
 */
using Kiss.UI;
using UnityEngine;

public class ScrollHeightResizer : MonoBehaviour {
    [SerializeField]
    private HorizontalPager _horizontalPager;
    private RectTransform _pageRT;
    private bool _isResise;

    private RectTransform _scrollRT;

    [SerializeField]
    private float _transitionSpeed = 10;

    private void Start() {
        _horizontalPager.onPageChanged += OnHeightResize;
        _scrollRT = _horizontalPager.scrollRect.transform as RectTransform;
        _pageRT = _horizontalPager.scrollRect.content.GetChild(0) as RectTransform;

        _scrollRT.sizeDelta = new Vector2(_scrollRT.sizeDelta.x, _pageRT.sizeDelta.y);
    }

    private void OnHeightResize(int index) {
        _pageRT = _horizontalPager.scrollRect.content.GetChild(index) as RectTransform;
        _isResise = true;
    }

    private void Update() {
        if (_isResise) {
            // The distance is taken before this frame's step and includes any width difference as
            // well as height.
            var t = Vector3.Distance(_scrollRT.sizeDelta, _pageRT.sizeDelta);
            // Each frame covers about _transitionSpeed × deltaTime of the remaining gap, so the
            // approach slows as it nears the target.
            _scrollRT.sizeDelta = new Vector2(_scrollRT.sizeDelta.x, Mathf.Lerp(_scrollRT.sizeDelta.y, _pageRT.sizeDelta.y, _transitionSpeed * Time.deltaTime));
            if (t < 1) {
                _scrollRT.sizeDelta = new Vector2(_scrollRT.sizeDelta.x, _pageRT.sizeDelta.y);
                _isResise = false;
            }
        }
    }

    private void OnDestroy() {
        // Unsubscribing stops the pager from calling into a destroyed component.
        _horizontalPager.onPageChanged -= OnHeightResize;
    }
}
