/*
 * Forwards pointer begin-drag, drag and end-drag callbacks to three serializable UnityEvents, so
 * reactions can be wired in the Inspector on any object that receives these pointer events. Each
 * event is skipped when null.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Kiss.Utils
{
    public class DragEventsHandler : MonoBehaviour, IBeginDragHandler, IEndDragHandler,IDragHandler {

        /// <summary>
        /// A concrete subclass, since the Inspector serializes only non-generic UnityEvent types.
        /// </summary>
        [System.Serializable] public class PointerEvent : UnityEvent<PointerEventData> {}
	    public PointerEvent onBeginDrag;
        public PointerEvent onDrag;
	    public PointerEvent onEndDrag;

        public void OnBeginDrag(PointerEventData eventData)
	    {
            if (onBeginDrag != null){
                onBeginDrag.Invoke(eventData);
            }
	    }

        public void OnDrag(PointerEventData eventData)
        {
            if (onDrag != null)
            {
                onDrag.Invoke(eventData);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (onEndDrag != null)
            {
                onEndDrag.Invoke(eventData);
            }
        }
    }
}
