/*
 * Shows a dialog that lets the player retry after losing the connection. Retry reconnects through
 * the game initializer to the last logged-in social network, shows a loading screen, and then runs
 * a callback given at show time. OnShow takes a ShowParameters object that sets the view's
 * description and stores that callback. Any other parameter clears the callback.
 */
using Kiss.Network;
using Kiss.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;
using Mellemex.Socnet;
using System;
using System.Collections;

namespace Kiss.UI.Dialogs
{
    [DialogResource("NoInternetDlg", typeof(NoInternetDialogView))]
    public class NoInternetDialog : ADialog<NoInternetDialogView>
    {
        private Action _onRetry;

        public void RetryConnection()
        {
            var reconnect = new FunctionalTaskWithParameter<SocnetType>(
                _game.gameInitializer.TryConnect,
                SingletonMonoBehaviour<SocialNetwork>.instance.GetLastLoggedNetwork()
            );
            // The loading screen runs the reconnect task, so the reconnect happens behind it.
            LoadingScreen.instance.Show(reconnect, true, false);

            _onRetry?.Invoke();
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            if (parameter != null && parameter is ShowParameters)
            {
                ShowParameters showParameters = parameter as ShowParameters;
                _view.SetDescriptionText(showParameters.description);
                _onRetry = showParameters.onRetry;
            }
            else
            {
                // Clearing the callback keeps one from an earlier showing from firing on a later
                // retry.
                _onRetry = null;
            }
        }

        public class ShowParameters
        {
            public string description;
            public Action onRetry;
        }
    }
}
