/*
 * Places a popup beside a target rect, on whichever side has the most free screen space, and
 * points an arrow from the popup back at the target. All geometry is done in the ScreenRect
 * singleton's coordinate space, with the usable screen shrunk by _screenBorder on each side. The
 * popup is shown and hidden through its CanvasGroupAppearController, and any press of mouse button
 * 0 hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Utils;

namespace Kiss.UI {
    [RequireComponent(typeof(CanvasGroupAppearController))]
    public class PopupWithArrow : MonoBehaviour {
        [SerializeField]
        private float _arrowSize;

        [SerializeField]
        private RectTransform _arrow;

        [SerializeField]
        private float _screenBorder = 10;

        private CanvasGroupAppearController _appearControllerRef;
        private CanvasGroupAppearController _appearController {
            get {
                if (_appearControllerRef == null) {
                    _appearControllerRef = GetComponent<CanvasGroupAppearController>();
                }
                return _appearControllerRef;
            }
        }

        public bool isVisible { get { return _appearController.visible; } }

        public virtual void Show(Rect pointRect) {
            _appearController.visible = true;

            // Rebuilding first brings the popup's size up to date before its position is worked
            // out.
            LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);

            UpdateRectAndArrowTransform(pointRect, _arrowSize);
        }

        public virtual void Hide() {
            _appearController.visible = false;
        }

        /// <summary>
        /// point must be in the same ScreenRect space that popupRect is converted into.
        /// </summary>
        private void UpdateRectAndArrowTransform(Rect point, float arrowSize) {
            RectTransform rt = transform as RectTransform;

            Rect popupRect = rt.GetRelativeRect(Mellemex.Utils.SingletonMonoBehaviour<Mellemex.Utils.UI.ScreenRect>.instance.rectTransform);

            Rect screenRect = new Rect(
                0,
                0,
                Mellemex.Utils.SingletonMonoBehaviour<Mellemex.Utils.UI.ScreenRect>.instance.rectTransform.rect.width,
                Mellemex.Utils.SingletonMonoBehaviour<Mellemex.Utils.UI.ScreenRect>.instance.rectTransform.rect.height);

            screenRect.xMin += _screenBorder;
            screenRect.xMax -= _screenBorder;
            screenRect.yMin += _screenBorder;
            screenRect.yMax -= _screenBorder;

            // These are the free spaces on each side of the target; y grows upward, so top is the
            // space above it.
            float topOffset = screenRect.yMax - point.yMax;
            float bottomOffset = point.yMin - screenRect.yMin;

            float leftOffset = point.xMin - screenRect.xMin;
            float rightOffset = screenRect.xMax - point.xMax;

            var newRect = popupRect;
            Vector2 newArrowSpot = point.center;
            float arrowAngle = 0f;

            // A side wins only if its space is strictly the largest; ties fall to the else branch,
            // which places the popup on the right. E.g. usable screen 10..990 by 10..790 and
            // target x 100..200, y 600..700 give top 90, bottom 590, left 90 and right 790, so the
            // popup goes right.
            if(topOffset > bottomOffset && topOffset > leftOffset && topOffset > rightOffset) {
                newRect = new Rect(point.center.x - popupRect.width * 0.5f, point.yMax + arrowSize, popupRect.width, popupRect.height);
                newArrowSpot = new Vector2(point.center.x, point.yMax + arrowSize);
                arrowAngle = -90;
            } else if (bottomOffset > topOffset && bottomOffset > leftOffset && bottomOffset > rightOffset) {
                newRect = new Rect(point.center.x - popupRect.width * 0.5f, point.yMin - arrowSize - popupRect.height, popupRect.width, popupRect.height);
                newArrowSpot = new Vector2(point.center.x, point.yMin - arrowSize);
                arrowAngle = 90;
            } else if(leftOffset > bottomOffset && leftOffset > topOffset && leftOffset > rightOffset) {
                newRect = new Rect(point.xMin - arrowSize - popupRect.width, point.center.y - popupRect.height * 0.5f, popupRect.width, popupRect.height);
                newArrowSpot = new Vector2(point.xMin - arrowSize, point.center.y);
                arrowAngle = 0;
            } else {
                newRect = new Rect(point.xMax + arrowSize, point.center.y - popupRect.height * 0.5f, popupRect.width, popupRect.height);
                newArrowSpot = new Vector2(point.xMax + arrowSize, point.center.y);
                arrowAngle = 180;
            }

            // The popup is shifted back inside the usable screen, horizontally and then
            // vertically; if it is bigger than the screen, the later max-edge shift wins. The
            // arrow spot is not moved.
            if(newRect.xMin < screenRect.xMin) {
                newRect.center += new Vector2(screenRect.xMin - newRect.xMin, 0);
            }
            if(newRect.xMax > screenRect.xMax) {
                newRect.center -= new Vector2(newRect.xMax - screenRect.xMax, 0);
            }
            if(newRect.yMin < screenRect.yMin) {
                newRect.center += new Vector2(0, screenRect.yMin - newRect.yMin);
            }
            if(newRect.yMax > screenRect.yMax) {
                newRect.center -= new Vector2(0, newRect.yMax - screenRect.yMax);
            }

            rt.SetRelativeRect(Mellemex.Utils.SingletonMonoBehaviour<Mellemex.Utils.UI.ScreenRect>.instance.rectTransform, newRect);
            // The arrow sits at its spot, expressed as an offset from the popup's centre.
            _arrow.anchoredPosition = newArrowSpot - newRect.center;

            // The angle is 0 when the popup is left of the target, 180 when right, -90 above and
            // 90 below.
            _arrow.eulerAngles = new Vector3(0, 0, arrowAngle);
        }

        protected virtual void Update() {
            // Any press hides the popup, including one on the popup itself.
            if (Input.GetMouseButtonDown(0)) {
                Hide();
            }
        }
    }
}
