/*
 * Login screen view model. It records the screen opening, may start a login right away, and turns
 * each login button into a statistics event plus a social network login. Every login runs as a
 * task on the loading screen: the task tells the game initializer that a network was chosen, then
 * waits for its connection attempt. OnInitialized starts a mobile device login by itself when an
 * experiment is active and the device has not been linked yet.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Authorization
{
	public class AuthSocnetParameter
	{
		public SocnetType targetType;
	}

    [ScreenResource("AuthorizationScreen", typeof(AuthorizationScreenView))]
    public class AuthorizationScreen : AScreenViewModel<AuthorizationScreenView>
    {
        /// <summary>
        /// This method is not an iterator, so the statistic and any requested login happen as soon
        /// as OnShowing is called, before the base showing routine is enumerated.
        /// </summary>
        public override IEnumerator OnShowing(ProgressState state, object parameter = null)
        {
            Statistic.Send(Statistics.LogKeys.authScreenOpen);

	        if (parameter is AuthSocnetParameter)
	        {
		        AuthSocnetParameter parameters = parameter as AuthSocnetParameter;
		        // A parameter of another type, or a target of Unknown, just shows the screen.
		        if (parameters.targetType != SocnetType.Unknown)
		        {
			        LoginSocialNetwork(parameters.targetType);
		        }
	        }

            return base.OnShowing(state, parameter);
        }

	    /// <summary>
	    /// The screen is destroyed when hidden, and back navigation cannot leave it.
	    /// </summary>
	    public override bool destroyingOnHide
	    {
            get { return true; }
	    }

	    public override bool canGoBack
	    {
		    get { return false; }
	    }

        public override void OnInitialized()
        {
            base.OnInitialized();

            if (GameConfig.instance.CheckAvailableExperiment("md_auth:v2_target_") && !PlayerPrefs.HasKey(PlayerPrefsKeys.mobileDeviceLinked))
            {
                LoginMobileDevice();
            }
        }

        public void LoginVKontakte()
        {
            Statistic.Send(Statistics.LogKeys.authScreenLoginClick, "vk", string.Empty);
            LoginSocialNetwork(SocnetType.VKontakte);
        }

        public void LoginFacebook()
        {
            Statistic.Send(Statistics.LogKeys.authScreenLoginClick, "fb", string.Empty);
            LoginSocialNetwork(SocnetType.Facebook);
        }

		public void LoginOdnoklassniki()
        {
            Statistic.Send(Statistics.LogKeys.authScreenLoginClick, "ok", string.Empty);
            LoginSocialNetwork(SocnetType.Odnoklassninki);
        }

        public void LoginGoogle()
        {
            Statistic.Send(Statistics.LogKeys.authScreenLoginClick, "gg", string.Empty);
            LoginSocialNetwork(SocnetType.Google);
        }

        private void LoginMobileDevice()
        {
            Statistic.Send(Statistics.LogKeys.authScreenLoginClick, "md", string.Empty);
            LoginSocialNetwork(SocnetType.MobileDevice);
        }

        private void LoginSocialNetwork(SocnetType type)
        {
            var task = new FunctionalTask((state) => LoginSocialNetworkAsync(type, state));
            LoadingScreen.instance.Show(task, true);
        }

        IEnumerator LoginSocialNetworkAsync(SocnetType type, ProgressState state)
        {
            Debug.Log("Selected network: " + type);
            // The initializer is told of the choice before TryConnect runs with the same progress
            // state.
            _game.gameInitializer.OnSocialNetworkWasSelected();
            yield return state.SafeContinue(_game.gameInitializer.TryConnect(state, type));
        }
    }
}
