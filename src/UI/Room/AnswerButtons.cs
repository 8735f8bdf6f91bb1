/*
 * Shows and hides the yes/no answer buttons through the Animator's "visible" bool and forwards
 * presses to subscribers with the source "fromRoom".
 */
using UnityEngine;
using System.Collections;
using System;

namespace Kiss.UI.Room
{
    [RequireComponent(typeof(Animator))]
    public class AnswerButtons : MonoBehaviour
    {
        public event Action<string> onYesPressed;
        public event Action<string> onNoPressed;

        /// <summary>
        /// Fetched in Awake, so Show and Hide depend on Awake having already run.
        /// </summary>
        private Animator _animator;

        /// <summary>
        /// Must be started as a coroutine by the caller. It calls Show once the delay has elapsed.
        /// </summary>
        public IEnumerator ShowWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);

            Show();
        }

        public void Show()
        {
            _animator.SetBool("visible", true);
        }

        public void Hide()
        {
            _animator.SetBool("visible", false);
        }

        public void OnYesPressed()
        {
            // A press with no subscribers is ignored.
            if (onYesPressed != null)
            {
                onYesPressed("fromRoom");
            }
        }

        public void OnNoPressed()
        {
            if (onNoPressed != null)
            {
                onNoPressed("fromRoom");
            }
        }

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }
    } 
}
