/*
 * On devices that SystemInfoEx reports as iPhone X, sets the rect's top edge 44 units below its
 * anchor once, in Awake.
 */
using UnityEngine;

namespace Kiss.Utils {
    public class PushElementForIPhoneX : MonoBehaviour {
        private void Awake() {
            if (!SystemInfoEx.IsIPhoneX()) {
                return;
            }

            var tf = (RectTransform)transform;
            tf.offsetMax = new Vector2(tf.offsetMax.x, -44);
        }
    }
}
