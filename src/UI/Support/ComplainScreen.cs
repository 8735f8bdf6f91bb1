/*
 * View model for the screen used to file a complaint about another player. OnShowing takes the
 * target's id from a ShortProfileReadOnly parameter. SendComplaint sends the reason and comment to
 * the backend in a coroutine. On success, the view shows the result and the screen returns to the
 * previous one after _exitDelay seconds. OnHiding stops both coroutines, so a pending send or
 * delayed exit cannot act after the screen has left.
 */
using System.Collections;
using Kiss.Network;
using Kiss.Player;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Support
{
    [ScreenResource("ComplainScreen", typeof(ComplainScreenView))]
    public class ComplainScreen : AScreenViewModel<ComplainScreenView>
    {
        public override bool destroyingOnHide
        {
            get { return true; }
        }
        
        public override bool canGoBack
        {
            get { return true; }
        }
        
        bool _isVerbose;
        
        private ulong _userId;
        
        private Coroutine _hidingCoroutine = null;
        private Coroutine _sendCoroutine = null;
        private float _exitDelay = 2f;
        
        public override IEnumerator OnShowing(ProgressState state, object parameter)
        {
            // Any other parameter leaves _userId unchanged.
            if (parameter is ShortProfileReadOnly)
            {
                var profile = parameter as ShortProfileReadOnly;
                _userId = profile.userId;
            }
            
            yield break;
        }

        public override IEnumerator OnHiding(ProgressState state)
        {
            if (_hidingCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_hidingCoroutine);
            }
            
            if (_sendCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_sendCoroutine);
            }
            
            return base.OnHiding(state);
        }

        public void GoPreviousScreen()
        {
            var task = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
            // The second argument is true only when the previous screen is not cached.
            LoadingScreen.instance.Show(task, !UIManager.instance.IsPreviousScreenCached(1), false);
        }

        public void SendComplaint(int reason, string comment)
        {
            // The handle is kept so that OnHiding can stop the send.
            _sendCoroutine = CoroutinesHost.StartCoroutine(TrySend(reason, comment));
        }

        //Private methods
        private IEnumerator TrySend(int reason, string comment)
        {
            if (_isVerbose)
            {
                Debug.Log(string.Format("COMPLAIN_DATA: ID: {0}, ReasonNum: {1}, Comment: {2}", _userId, reason, comment));
            }
            
            var request = new ComplainSendRequest
            {
                userId = _userId,
                reason = reason,
                comment = comment
            };
            
            var stateResponse = new ProgressWithResultState<ComplainSendResponse>();
            
            yield return stateResponse.SafeContinue
                (_game.backendConnection.SendServerRequestAsync
                    (stateResponse, request));
            
            // A failed request shows the failure result and keeps the screen open for another try.
            if (stateResponse.isFailed)
            {
                _view.ShowResult(false);
            }
            else
            {
                _view.ShowResult(true);
                
                // On success the screen leaves by itself after the delay, which is 2 seconds by
                // default.
                _hidingCoroutine = CoroutinesHost.StartCoroutine(DelayExit());
            }
        }
        
        private IEnumerator DelayExit()
        {
            yield return new WaitForSeconds(_exitDelay);
            GoPreviousScreen();
        }
    }
}
