/*
 * Shows and hides a hint popup through the animator's "visible" flag. Hide lets the out animation
 * play for one second and then deactivates the object. Show cancels that pending deactivation.
 */
using System.Collections;
using UnityEngine;

namespace Kiss.UI {
    [RequireComponent(typeof(RectTransform))]
    public class FreeGiftHint : MonoBehaviour {
        [SerializeField] 
        private Animator _popupAnimator;

        public void Show () {
            gameObject.SetActive(true);
            StopAllCoroutines();
            _popupAnimator.SetBool("visible", true);
        }

        public void Hide () {
            // Unity cannot start a coroutine on an inactive object, and an already hidden hint
            // needs no animation.
            if (!gameObject.activeInHierarchy) {
                return;
            }

            _popupAnimator.SetBool("visible", false);

            StopAllCoroutines();

            StartCoroutine(DelayedDisable());
        }

        private IEnumerator DelayedDisable () {
            yield return new WaitForSeconds(1f);
            gameObject.SetActive(false);
        }
    }
}
