/*
 * Serves as the button surface of the social network link dialog. Each button method forwards to
 * the matching LinkSocnetDialog method, and the terms and policy buttons open pages through
 * KissUI. The view also holds the retry settings that the dialog reads.
 */
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    public class LinkSocnetDialogView : AnimatedAppearDialogView<LinkSocnetDialog>
    {
        [SerializeField]
        private GameObject _ggBtn;

        /// <summary>
        /// The number of extra login attempts LinkSocnetDialog makes after a failed, uncancelled
        /// login.
        /// </summary>
        public int connectRetryCount = 5;

        /// <summary>
        /// Delays in seconds. LinkSocnetDialog waits connectRetryDelay[0] before each retry.
        /// </summary>
        public int[] connectRetryDelay = { 1, 2, 5, 10, 15, 20 };

        public void OnVKBtnPressed()
        {
            _model.vkLogin();
        }

        public void OnOKBtnPressed()
        {
            _model.okLogin();
        }

        public void OnFBBtnPressed()
        {
            _model.fbLogin();
        }

        public void OnGGBtnPressed()
        {
            _model.ggLogin();
        }

        public void Close()
        {
            _model.Close();
        }
        
        public void OnTermsButtonPressed()
        {
            SingletonMonoBehaviour<KissUI>.instance.OpenTermsAndConditions();
        }

        public void OnPolicyButtonPressed()
        {
            SingletonMonoBehaviour<KissUI>.instance.OpenConfidentialityPolicy();
        }

        public override void OnShow()
        {
            base.OnShow();
        }
    }
}
