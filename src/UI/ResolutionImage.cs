/*
 * Empty component whose RequireComponent makes Unity add an Image alongside it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI {
    [RequireComponent(typeof(Image))]
    public class ResolutionImage : MonoBehaviour {
    }
}
