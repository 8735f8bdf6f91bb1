/*
 * Plays a seat's answer animations through its Animator: answered yes or no, kissing, and
 * returning. SetupSlot binds a player slot. Answer and kissing calls do nothing while no slot is
 * bound, and Reset unbinds the slot and plays the return.
 */
using UnityEngine;
using Kiss.Room;
using Kiss.Utils;

namespace Kiss.UI.Room {
    [RequireComponent(typeof(Animator))]
    public class PlayerAnswerPlace : ValidateMonoBehaviour {
        [SerializeField] private RectTransform _slotPlace;

        private Animator _animator;
        private PlayerSlot _playerSlot;

        public RectTransform slotPlace {
            get { return _slotPlace; }
        }

        public void SetupSlot (PlayerSlot slot) {
            _playerSlot = slot;
        }

        public void PlayerAnswered (PlayerAnswer answer) {
            if (_playerSlot == null) {
                return;
            }
            // Clears leftover back or kissing triggers so they cannot fire right after the answer.
            _animator.ResetTrigger("back");
            _animator.ResetTrigger("kissing");
            // The "answer" flag is true only for Yes, and the animator uses it when the "answered"
            // trigger fires.
            _animator.SetBool("answer", answer == PlayerAnswer.Yes);
            _animator.SetTrigger("answered");
        }

        public void PlayerKissing () {
            if (_playerSlot == null) {
                return;
            }
            _animator.SetTrigger("kissing");
        }

        public void PlayerBack () {
            Reset();
        }

        /// <summary>
        /// After this, answer and kissing calls are ignored until SetupSlot is called again. A
        /// queued "answered" trigger is dropped so it cannot undo the return.
        /// </summary>
        public void Reset () {
            _playerSlot = null;
            _animator.SetTrigger("back");
            _animator.ResetTrigger("answered");
        }

        private void Awake () {
            _animator = GetComponent<Animator>();
        }
    }
}
