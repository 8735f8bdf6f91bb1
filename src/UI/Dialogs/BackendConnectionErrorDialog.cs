/*
 * Error dialog for a failed backend connection. Show parameters supply the description text and an
 * optional retry callback. RetryConnection starts a new game-server connection attempt behind the
 * loading screen and then runs that callback.
 */
using System.Collections;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("BackendConnectionErrorDlg", typeof (BackendConnectionErrorDialogView))]
    public class BackendConnectionErrorDialog : ADialog<BackendConnectionErrorDialogView>
    {
        /// <summary>
        /// Passed as the show parameter; any other parameter leaves the description unchanged and
        /// clears the retry callback.
        /// </summary>
        public class ShowParameters
        {
            public string description;
            public System.Action onRetry;
        }

        System.Action _onRetry;

        public void RetryConnection()
        {
            var connectionToServerTask = new FunctionalTaskWithParameter<bool>(_game.gameInitializer.TryConnectGameServer, true);
            SingletonMonoBehaviour<LoadingScreen>.instance.Show(connectionToServerTask, true, false);
            if (_onRetry != null)
            {
                // Runs as soon as the attempt is handed to the loading screen; nothing here waits
                // for its outcome.
                _onRetry();
            }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            var parameters = parameter as ShowParameters;
            if (parameters != null)
            {  
                _view.SetDescriptionText(parameters.description);
                _onRetry = parameters.onRetry;
            }
            else
            {
                // Cleared so that a callback from an earlier show is not run on this one.
                _onRetry = null;
            }
        }
    }
}
