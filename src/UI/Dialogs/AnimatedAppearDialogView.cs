/*
 * Base view for dialogs that appear and disappear through the Animator "visible" flag. Showing
 * activates the object, sets the flag and brings the view to the top of the UI, using the model's
 * blur setting. Hiding clears the flag, pulls the view back, and deactivates it only after
 * disableDelay seconds, then calls onHidingAnimationComplete.
 */
using System.Collections;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [RequireComponent(typeof (Animator))]
    public class AnimatedAppearDialogView<T> : ADialogView<T> where T : IDialogViewModel
    {
		protected Animator _animator;
        [SerializeField]
        float disableDelay = 1f;
		/// <summary>
		/// Defaults to a no-op so it can be invoked without a null check.
		/// </summary>
		public System.Action onHidingAnimationComplete = () => {};

		protected void Awake()
		{
			_animator = GetComponent<Animator>();
		}

		public override void OnShow()
		{
			gameObject.SetActive(true);
			_animator.SetBool("visible", true);

            // Cancels a DelayedDisable left by an earlier hide, so a dialog reopened within
            // disableDelay is not switched off mid-show.
            StopAllCoroutines();
            SingletonMonoBehaviour<UIManager>.instance.BringUIToTop(gameObject, false, _model.blurBackground);
        }
            
        public override void OnHide()
        {
            _animator.SetBool("visible", false);

            StopAllCoroutines();
            StartCoroutine(DelayedDisable());
            SingletonMonoBehaviour<UIManager>.instance.PullUIBack(gameObject);
        }

        IEnumerator DelayedDisable()
        {
            yield return new WaitForSeconds(disableDelay);   
            gameObject.SetActive(false);
            onHidingAnimationComplete();
        }


    }
}
