/*
 * Fades through a CanvasGroup, taking one from this object or, failing that, its children when
 * none is assigned.
 */
using UnityEngine;

namespace Kiss.Utils.UI
{
    public class CanvasGroupFadeComponent : IFadeComponent
    {
        [SerializeField] CanvasGroup canvasGroup;

        protected override float graphicAlpha
        {
            get { return canvasGroup.alpha; }
            set { canvasGroup.alpha = value; }
        }

        protected override bool graphicEnabled
        {
            set
            {
                // A group on this object only stops interaction and raycasts, so this component
                // and its fade coroutine stay active; a group on another object has that object
                // switched off entirely.
                if (canvasGroup.gameObject == gameObject)
                {
                    canvasGroup.interactable = value;
                    canvasGroup.blocksRaycasts = value;
                }
                else
                {
                    canvasGroup.gameObject.SetActive(value);
                }
            }
        }

        protected override void InitGraphic()
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
            if (canvasGroup == null)
            {
                canvasGroup = GetComponentInChildren<CanvasGroup>();
            }
        }
    }
}
