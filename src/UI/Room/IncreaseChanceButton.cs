/*
 * Drives a purchase button that shows an amount with either a coin icon or a chance icon. Awake
 * caches the components and deactivates the object, so it starts hidden. Show reactivates it and
 * animates it in. Hide blocks presses at once and deactivates the object one second after the out
 * animation starts. OnButtonPressed forwards the press to onIncreasePressed subscribers.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room {
    [RequireComponent(typeof(CanvasGroup), typeof(Animator))]
    public class IncreaseChanceButton : MonoBehaviour {
        public event Action onIncreasePressed;

        [SerializeField] 
        private Text _amountCaption;
        [SerializeField] 
        private ImageEx _chanceIcon;
        [SerializeField] 
        private ImageEx _coinIcon;

        private Animator _animator;
        private Button _button;

        public void Show (int amount, bool isCoins = false) {
            gameObject.SetActive(true);
            // Cancels a pending DelayedHide, which would otherwise deactivate the button just
            // shown.
            StopAllCoroutines();
            _animator.SetBool("visible", true);
            _button.interactable = true;

            _coinIcon.gameObject.SetActive(isCoins);
            _chanceIcon.gameObject.SetActive(!isCoins);
            _amountCaption.text = amount.ToString();
        }
        public void Hide () {
            // Unity cannot start a coroutine on an inactive object, and a hidden button needs no
            // animation.
            if (!gameObject.activeInHierarchy) {
                return;
            }

            _animator.SetBool("visible", false);
            // Input is blocked during the one-second out animation, not only after deactivation.
            _button.interactable = false;
            StopAllCoroutines();

            StartCoroutine(DelayedHide());
        }

        public void OnButtonPressed () {
            if (onIncreasePressed != null) {
                onIncreasePressed();
            }
        }

        private void Awake () {
            _animator = GetComponent<Animator>();
            _button = GetComponent<Button>();
            gameObject.SetActive(false);
        }

        private IEnumerator DelayedHide () {
            yield return new WaitForSeconds(1f);
            gameObject.SetActive(false);
        }

    }
}
