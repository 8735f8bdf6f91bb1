/*
 * Shows a toast message and hides it after the view's showing time. OnShow hands the parameter's
 * text to the view and starts a hide timer on CoroutinesHost, replacing any pending one; OnHide
 * cancels the timer.
 */
using Mellemex.Utils;
using System.Collections;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [DialogResource("ToastDlg", typeof(ToastDialogView))]
    public class ToastDialog : ADialogWithStatistics<ToastDialogView>
    {
        private Coroutine _hideCoroutine;

        public ToastDialog() { }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            // The parameter must be non-null, since ToString is called on it.
            _view.Initialize(parameter.ToString());
            if (_hideCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_hideCoroutine);
            }
            _hideCoroutine = CoroutinesHost.StartCoroutine(Hide(_view.GetShowingTime()));
        }

        public override void OnHide()
        {
            if (_hideCoroutine != null)
            {
                CoroutinesHost.StopCoroutine(_hideCoroutine);
                _hideCoroutine = null;
            }
        }

        IEnumerator Hide(float delay)
        {
            yield return new WaitForSeconds(delay);
            _view.Hide();
        }
    }
}
