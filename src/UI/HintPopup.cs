/*
 * Shows a hint bubble through the Animator's "visible" flag and hides it three seconds later. The
 * static _currentHint keeps at most one hint open across all instances. A press closes the open
 * hint and opens this one. SetHintPosition shifts the bubble sideways so it stays inside the
 * screen rect, and moves its arrow back by the same amount so the arrow still points at the same
 * spot.
 */
using UnityEngine;
using UnityEngine.UI;
using Kiss.Utils;

namespace Kiss.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class HintPopup : MonoBehaviour
	{
		[SerializeField]
		private Animator _popupAnimator;
		[SerializeField]
		private RectTransform _arrow;

		protected static HintPopup _currentHint;

		private RectTransform _thisTransform;

		private const float _timer = 3f;

		public void OnHintButtonPressed()
		{
			if (_currentHint == null) {
				if (!_popupAnimator.GetBool("visible")) {
					SetHintCurrentAndVisible();
				}
			} else {
				// Stopping the old hint's coroutines keeps its pending HideTimer from later hiding
				// it again and clearing _currentHint after this hint has taken over.
				_currentHint.StopAllCoroutines();
				_currentHint._popupAnimator.SetBool("visible", false);
				SetHintCurrentAndVisible();
			}
		}

		public void SetHintPosition()
		{
			SetHintPlace();
		}

		protected virtual void SetHintCurrentAndVisible()
		{
			_currentHint = this;

			_popupAnimator.SetBool("visible", true);
			StartCoroutine(HideTimer());
		}

		private System.Collections.IEnumerator HideTimer()
		{
			yield return new WaitForSeconds(_timer);
			_popupAnimator.SetBool("visible", false);
			_currentHint = null;
		}

		private void SetHintPlace()
		{
			_thisTransform = transform as RectTransform;
			RectTransform screenRectTransform = Mellemex.Utils.SingletonMonoBehaviour<Mellemex.Utils.UI.ScreenRect>.instance.rectTransform;
			Rect relativeRect = _thisTransform.GetRelativeRect(screenRectTransform);
			Vector3 posizion = _thisTransform.localPosition;
			Vector3 arrowPosizion = _arrow.localPosition;

			// Example: with xMin = -20 the bubble moves right by 20 and the arrow left by 20, so
			// the arrow stays put on screen. The right-edge branch below mirrors this for overflow
			// past the screen width.
			if (relativeRect.xMin < 0) {
				_thisTransform.localPosition =
					new Vector3(posizion.x + Mathf.Abs(relativeRect.xMin), posizion.y, posizion.z);
				_arrow.localPosition =
					new Vector3(arrowPosizion.x - Mathf.Abs(relativeRect.xMin), arrowPosizion.y, arrowPosizion.z);
			} else if (relativeRect.xMin + relativeRect.width > screenRectTransform.rect.width) {
				_thisTransform.localPosition = new Vector3(
					posizion.x - (relativeRect.xMin + relativeRect.width - screenRectTransform.rect.width), posizion.y,
					posizion.z);
				_arrow.localPosition = new Vector3(
					arrowPosizion.x + (relativeRect.xMin + relativeRect.width - screenRectTransform.rect.width),
					arrowPosizion.y, arrowPosizion.z);
			}
		}
	}
}
