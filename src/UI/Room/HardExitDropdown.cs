/*
 * Controls a dropdown with a timer text through the animator's "visible" flag. Any mouse press
 * while it is shown hides it. On Start it is raised to the top of the UI.
 */
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Room {
    [RequireComponent(typeof(Animator))]
    public class HardExitDropdown : MonoBehaviour {
        [SerializeField] private TextWithImages _timerText;

        private Animator _animator;

        public TextWithImages timerText {
            get { return _timerText; }
        }

        public bool IsShow () {
            // Fetches the Animator itself, so the query also works before Awake has cached it.
            _animator = GetComponent<Animator>();
            return _animator.GetBool("visible");
        }

        public void Show () {
            _animator.SetBool("visible", true);
        }

        public void Hide () {
            _animator.SetBool("visible", false);
        }

        private void Awake () {
            _animator = GetComponent<Animator>();
        }

        private void Start () {
            SingletonMonoBehaviour<UIManager>.instance.BringUIToTop(gameObject, true, false);
        }

        private void Update () {
            // Checks once per frame, so a press on the dropdown itself also closes it.
            if (IsShow() && Input.GetMouseButtonDown(0)) {
                Hide();
            }
        }
    }
}
