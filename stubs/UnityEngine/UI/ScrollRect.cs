// Stands in for Unity's UnityEngine.UI.ScrollRect: positions and velocity are kept, nothing scrolls by itself.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2>
		{
		}

		[SerializeField]
		RectTransform _content;

		[SerializeField]
		RectTransform _viewport;

		[SerializeField]
		bool _horizontal = true;

		[SerializeField]
		bool _vertical = true;

		[SerializeField]
		ScrollRectEvent _onValueChanged = new ScrollRectEvent();

		Vector2 _normalizedPosition = new Vector2(0f, 1f);
		Vector2 _velocity;

		public RectTransform content
		{
			get
			{
				// Unlike Unity, which returns only the assigned field, an unset content or
				// viewport is looked up here by child name.
				if (_content == null)
					_content = UnityStandIn.Parts.Child<RectTransform>(viewport, "Content");
				return _content;
			}
			set { _content = value; }
		}

		public RectTransform viewport
		{
			get
			{
				if (_viewport == null)
					_viewport = UnityStandIn.Parts.Child<RectTransform>(this, "Viewport");
				return _viewport;
			}
			set { _viewport = value; }
		}

		public bool horizontal
		{
			get { return _horizontal; }
			set { _horizontal = value; }
		}

		public bool vertical
		{
			get { return _vertical; }
			set { _vertical = value; }
		}

		public ScrollRectEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public Vector2 velocity
		{
			get { return _velocity; }
			set { _velocity = value; }
		}

		public Vector2 normalizedPosition
		{
			get { return _normalizedPosition; }
			set
			{
				if (_normalizedPosition == value)
					return;
				_normalizedPosition = value;
				// Fires at once and moves nothing; Unity raises onValueChanged from LateUpdate
				// after the content has moved.
				_onValueChanged.Invoke(value);
			}
		}

		public float horizontalNormalizedPosition
		{
			get { return _normalizedPosition.x; }
			set { normalizedPosition = new Vector2(value, _normalizedPosition.y); }
		}

		public float verticalNormalizedPosition
		{
			get { return _normalizedPosition.y; }
			set { normalizedPosition = new Vector2(_normalizedPosition.x, value); }
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
		}
	}
}
