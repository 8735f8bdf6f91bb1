/*
 * Drives a slide-out clan menu through the Animator's "visible" bool: the show button sets it to
 * true, and the leave, options and hide buttons set it to false. The two-argument Initialize shows
 * the show-button image, picks which of Leave and Options are visible, and wires the show button.
 * The parameterless Initialize hides those three and leaves the show button's listeners untouched.
 * Both finish with RegistreButtons, which replaces the handlers on the leave, options and hide
 * buttons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Clans
{
    [RequireComponent(typeof(Animator))]
    public class ClanOptionMenueView : MonoBehaviour
    {
        [Header ("Controls")]
        [SerializeField] private GameObject _showButtonImage;
        [SerializeField] private Button _showButton;
        [SerializeField] private Button _hideButton;

        [SerializeField] private Button _leaveButton;
        [SerializeField] private Button _optionsButton;

        [SerializeField] private Animator _animator;

        /// <summary>
        /// Called with the chosen item right after the menu is told to hide, so it must be assigned
        /// before either button is clicked.
        /// </summary>
        internal Action<MenueType> onMenuButtonClick;

        public enum MenueType
        {
            Leave, Options,
        }

        public void Initialize(bool isLeaveVisible = false, bool isOptionVisible = false)
        {
            _showButtonImage.SetActive(true);
            _leaveButton.gameObject.SetActive(isLeaveVisible);
            _optionsButton.gameObject.SetActive(isOptionVisible);

            _showButton.onClick.RemoveAllListeners();
            _showButton.onClick.AddListener(() => _animator.SetBool("visible", true));
            RegistreButtons();
        }

        /// <summary>
        /// Show-button listeners are not cleared here, so one added by an earlier Initialize(bool,
        /// bool) call still opens the menu.
        /// </summary>
        public void Initialize()
        {
            _showButtonImage.SetActive(false);
            _leaveButton.gameObject.SetActive(false);
            _optionsButton.gameObject.SetActive(false);
            RegistreButtons();
        }

        private void RegistreButtons()
        {
            _leaveButton.onClick.RemoveAllListeners();
            _optionsButton.onClick.RemoveAllListeners();
            _hideButton.onClick.RemoveAllListeners();

            _leaveButton.onClick.AddListener(() =>
            {
                // The menu is told to close before the choice is reported, so a handler that
                // reopens it is not undone.
                _animator.SetBool("visible", false);
                onMenuButtonClick(MenueType.Leave);
            });

            _optionsButton.onClick.AddListener(() =>
            {
                _animator.SetBool("visible", false);
                onMenuButtonClick(MenueType.Options);
            });

            _hideButton.onClick.AddListener(() =>
            {
                _animator.SetBool("visible", false);
            });
        }
    }
}
