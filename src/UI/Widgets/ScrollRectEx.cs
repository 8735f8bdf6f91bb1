/*
 * Scroll rect that can sit inside another one. It waits for the first drag movement, then either
 * handles the whole gesture itself or hands it to the nearest ancestor ScrollRect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class ScrollRectEx : ScrollRect
	{
		private ScrollRect _parentScroll;
		private Vector2 _beginPosition;
		private bool _directionChosen;
		private bool _routeToParent;

		public override void OnBeginDrag(PointerEventData eventData)
		{
			// The lookup starts at the parent so that this component's own ScrollRect is not
			// found.
			_parentScroll = transform.parent != null ? transform.parent.GetComponentInParent<ScrollRect>() : null;
			_beginPosition = eventData.position;
			_directionChosen = false;
			_routeToParent = false;
		}

		public override void OnDrag(PointerEventData eventData)
		{
			if (!_directionChosen)
			{
				Vector2 delta = eventData.position - _beginPosition;
				bool horizontalDrag = Mathf.Abs(delta.x) > Mathf.Abs(delta.y);
				// The larger axis decides. A drag of (30, 5) is horizontal, so a vertical-only
				// scroll passes it on, and equal axes count as vertical.
				_routeToParent = _parentScroll != null && (horizontalDrag ? !horizontal : !vertical);
				_directionChosen = true;
				if (_routeToParent)
				{
					_parentScroll.OnBeginDrag(eventData);
				}
				else
				{
					// The base drag begins here rather than in OnBeginDrag, so this scroll moves
					// nothing during a gesture routed to the parent.
					base.OnBeginDrag(eventData);
				}
			}
			if (_routeToParent)
			{
				_parentScroll.OnDrag(eventData);
			}
			else
			{
				base.OnDrag(eventData);
			}
		}

		public override void OnEndDrag(PointerEventData eventData)
		{
			if (_routeToParent)
			{
				_parentScroll.OnEndDrag(eventData);
			}
			else if (_directionChosen)
			{
				base.OnEndDrag(eventData);
			}
			_directionChosen = false;
			_routeToParent = false;
		}
	}
}
