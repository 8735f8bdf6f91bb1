/*
 * View for the login screen. On each show it picks an animator controller by experiment, adds a
 * regional trigger for some system languages, and forwards the network buttons to the view model.
 * The other buttons play an animation or open the legal pages.
 */
using Kiss.Config;
using Kiss.Statistics;
using Kiss.UI.Effects;
using Mellemex.Utils;
using PlayerPrefs = UnityEngine.PlayerPrefs;
using UnityEngine;

namespace Kiss.UI.Authorization
{
    public class AuthorizationScreenView : AScreenView<AuthorizationScreen>
    {
        [SerializeField] private RuntimeAnimatorController _animatorWithGoogle;
        [SerializeField] private RuntimeAnimatorController _animatorWithoutGoogle;

        private Animator _animator;

        private void Awake()
        {
            // The Animator must sit on the same object, since OnShow and OnOtherButtonPressed rely
            // on it.
            _animator = GetComponent<Animator>();
        }

        protected override void OnShow()
        {
            _animator.runtimeAnimatorController = null;
            _animator.runtimeAnimatorController = GameConfig.instance.CheckAvailableExperiment("google_auth:target_") ? _animatorWithGoogle : _animatorWithoutGoogle;

            // The trigger is set only after the new controller is in place, and only for a
            // Belarusian, Russian or Ukrainian system language.
            if (Application.systemLanguage == SystemLanguage.Belarusian
                        || Application.systemLanguage == SystemLanguage.Russian
                        || Application.systemLanguage == SystemLanguage.Ukrainian)
            {
                _animator.SetTrigger("showForRuSegment");
            }

            base.OnShow();
        }

        public void OnVKButtonPressed()
        {
            _viewModel.LoginVKontakte();
        }

        public void OnFBButtonPressed()
        {
            _viewModel.LoginFacebook();
        }

        public void OnOKButtonPressed()
        {
            _viewModel.LoginOdnoklassniki();
        }

        public void OnGGButtonPressed()
        {
            _viewModel.LoginGoogle();
        }

        public void OnOtherButtonPressed()
        {
            // This button only logs and animates; no login starts here.
            Statistic.Send(LogKeys.authScreenAnotherSocnetClick);
            _animator.SetTrigger("showOtherButtonPressed");
        }

        public void OnTermsButtonPressed()
        {
            KissUI.instance.OpenTermsAndConditions();
        }

        public void OnPolicyButtonPressed()
        {
            KissUI.instance.OpenConfidentialityPolicy();
        }
    }
}
