/*
 * Base for header notifications that slide between a hidden spot above the anchor and y = 0, plus
 * drag-to-dismiss. Init parks the panel, stores the shared settings and binds the close button and
 * drag events; Show, Hide and a finished drag all go through Move, which runs one animation task
 * at a time. The shared settings supply the move time and swipe limits, so Init must come before
 * any move or drag. Subclasses override OnClickCloseButton to add their own close command.
 */
using System.Collections;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kiss.InGameNotification
{
	public class BaseNotificationView : ValidateMonoBehaviour
	{
		[Header("Controls")]
		[SerializeField] DragEventsHandler _dragEventsHandler;
		[SerializeField] RectTransform _rectTransform;
		[SerializeField] CanvasGroup _canvasGroup;
		[SerializeField] Button _closeButton;

		ISharedNotificationSettings _sharedSettings;
		/// <summary>
		/// Current slide animation, kept so a new move can break it.
		/// </summary>
		FunctionalTaskWith2Parameters<Vector2, bool> _moveTask;

		/// <summary>
		/// Drag values captured in OnCollapseBeginDrag and read while dragging and at drag end.
		/// </summary>
		float _collapseDragOffsetToCursor;
		float _collapseDragBeginTime;
		float _collapseDragBeginPos;

		public virtual void Init(ISharedNotificationSettings sharedSettings)
		{
			gameObject.SetActive(false);

			// Hidden spot is the panel height plus offset; a height of 120 gives y = 121. Hide and
			// a swipe dismissal return to the same value.
			_rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, _rectTransform.sizeDelta.y + offset);

			_sharedSettings = sharedSettings;

			RemoveAllListeners();

			_closeButton.onClick.AddListener(OnClickCloseButton);

			_dragEventsHandler.onBeginDrag.AddListener(OnCollapseBeginDrag);
			_dragEventsHandler.onDrag.AddListener(OnCollapseDrag);
			_dragEventsHandler.onEndDrag.AddListener(OnCollapseEndDrag);
		}

		protected virtual void Show()
		{
			Move(new Vector2(_rectTransform.anchoredPosition.x, 0.0f));
		}

		protected void Hide()
		{
			Move(new Vector2(_rectTransform.anchoredPosition.x, _rectTransform.sizeDelta.y + offset), false);
		}

		protected virtual void OnClickCloseButton()
		{
			// Only blocks input; the panel stays put until a Hide or move is triggered.
			_canvasGroup.interactable = false;
		}

		/// <summary>
		/// Extra distance past the panel height used for every hidden position.
		/// </summary>
		float offset = 1f;

		private void Move(Vector2 destinationPosition, bool isShowAfterAnimation = true)
		{
			// Breaking an unfinished slide stops two animations from writing anchoredPosition at
			// once.
			if (_moveTask != null && _moveTask.state == AsyncTask.State.Processing)
			{
				_moveTask.Break();
			}

			_moveTask = new FunctionalTaskWith2Parameters<Vector2, bool>(Move, destinationPosition, isShowAfterAnimation);
			_moveTask.Start();
		}

		IEnumerator Move(ProgressState state, Vector2 destinationPosition, bool isShowAfterAnimation)
		{
			// The object is switched on so the animation can run from a hidden state, and input
			// stays blocked while it moves.
			gameObject.SetActive(true);
			_canvasGroup.interactable = false;

			float time = 0.0f;
			while (time < 1.0f)
			{
				// Lerp starts from the current position each frame, so each step covers a growing
				// share of the remaining distance and the slide slows near the end. With a move
				// time of 0.5 s at 60 fps, time rises by about 0.033 per frame, about 30 frames.
				time += Time.deltaTime / _sharedSettings.notificationMoveTime;
				Vector2 targetPosition = Vector2.Lerp(_rectTransform.anchoredPosition, destinationPosition, time);
				_rectTransform.anchoredPosition = targetPosition;
				yield return null;
			}
			_rectTransform.anchoredPosition = destinationPosition;
			// Input comes back even after hiding; the object is then switched off only when
			// isShowAfterAnimation is false.
			_canvasGroup.interactable = true;
			gameObject.SetActive(isShowAfterAnimation);
		}

		private void RemoveAllListeners()
		{
			_closeButton.onClick.RemoveAllListeners();
			_dragEventsHandler.onBeginDrag.RemoveAllListeners();
			_dragEventsHandler.onDrag.RemoveAllListeners();
			_dragEventsHandler.onEndDrag.RemoveAllListeners();
		}

		private void OnCollapseBeginDrag(PointerEventData eventData)
		{
			// Keeps the gap between panel and pointer so the panel does not jump to the pointer.
			_collapseDragOffsetToCursor = _rectTransform.anchoredPosition.y - eventData.position.y;
			_collapseDragBeginTime = Time.time;
			_collapseDragBeginPos = eventData.position.y;
		}

		private void OnCollapseDrag(PointerEventData eventData)
		{
			// Clamped at 0, the shown position, so the panel can only be dragged upward.
			float targetY = Mathf.Max(eventData.position.y + _collapseDragOffsetToCursor, 0.0f);
			_rectTransform.anchoredPosition = new Vector2(_rectTransform.anchoredPosition.x, targetY);
		}

		private void OnCollapseEndDrag(PointerEventData eventData)
		{
			// A quick swipe needs both a short time and enough upward travel: with a max time of
			// 0.3 s and a min offset of 50, moving 80 up in 0.2 s qualifies.
			bool isSwipeOffsetBigEnough = Time.time - _collapseDragBeginTime < _sharedSettings.notificationCollapsingSwipeMaxTime
				&& eventData.position.y - _collapseDragBeginPos > _sharedSettings.notificationCollapsingSwipeMinOffset;
			// Otherwise the panel must have been pulled past half its height.
			bool isPanelDraggedFarEnough = _rectTransform.anchoredPosition.y > _rectTransform.rect.height * 0.5f;

			// Neither case springs the panel back to 0.
			float destinationPos = 0.0f;
			if (isSwipeOffsetBigEnough || isPanelDraggedFarEnough)
			{
				_canvasGroup.interactable = false;
				destinationPos = _rectTransform.sizeDelta.y + offset;

				Statistic.Send(Statistics.LogKeys.headerPopupCloseClick, GetType().Name, string.Empty);
			}
			// Both outcomes use the default isShowAfterAnimation, so a dismissed panel stays
			// active, only moved out of view, and no close command is sent from here.
			Move(new Vector2(_rectTransform.anchoredPosition.x, destinationPos));
		}
	}
}
