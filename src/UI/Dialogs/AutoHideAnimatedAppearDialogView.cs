/*
 * Animated dialog view that closes itself. Each show restarts a three-second timer that calls
 * Hide. Hiding clears the Animator "visible" flag and deactivates the object after disableDelay
 * seconds. Unlike AnimatedAppearDialogView, it does not move the view in the UI stack or raise a
 * hiding callback.
 */
using System.Collections;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [RequireComponent(typeof (Animator))]
    public class AutoHideAnimatedAppearDialogView<T> : ADialogView<T> where T : IDialogViewModel
    {
        const float delayToHide = 3.0f;

        Coroutine _hideCoroutine;

        [SerializeField]
        float disableDelay = 1f;

        protected Animator _animator;

        protected void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        IEnumerator DelayedDisable()
        {
            yield return new WaitForSeconds(disableDelay);   
            gameObject.SetActive(false);
        }

        public override void OnShow()
        {
            gameObject.SetActive(true);
            _animator.SetBool("visible", true);

            // Stopping all coroutines drops both a pending disable and a running timer, so showing
            // again restarts the full three seconds.
            StopAllCoroutines();
            if (_hideCoroutine != null)
            {
                StopCoroutine(_hideCoroutine);
            }
            _hideCoroutine = StartCoroutine(HideCoroutine());
        }
        
        public override void OnHide()
        {
            _animator.SetBool("visible", false);

            StopAllCoroutines();
            // With disableDelay at 1, the object goes inactive one second after hiding, leaving
            // that time for the hide animation.
            StartCoroutine(DelayedDisable());

            if (_hideCoroutine != null)
            {
                StopCoroutine(_hideCoroutine);
            }
        }

        IEnumerator HideCoroutine()
        {
            yield return new WaitForSeconds(delayToHide);
            Hide();
        }
    }
}
