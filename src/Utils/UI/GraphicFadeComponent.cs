/*
 * Fades a UI Graphic through its color alpha, using the first Graphic on this object or its
 * children when none is assigned. Disabling turns off the Graphic's rendering without deactivating
 * the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.Utils.UI
{
    public class GraphicFadeComponent : IFadeComponent
    {
        [SerializeField] Graphic graphic;

        protected override float graphicAlpha
        {
            get { return graphic.color.a; }
            set
            {
                Color c = graphic.color;
                c.a = value;
                graphic.color = c;
            }
        }

        protected override bool graphicEnabled
        {
            set { graphic.enabled = value; }
        }

        protected override void InitGraphic()
        {
            if (graphic == null)
            {
                graphic = GetComponent<Graphic>();
            }
            if (graphic == null)
            {
                graphic = GetComponentInChildren<Graphic>();
            }
        }
    }
}
