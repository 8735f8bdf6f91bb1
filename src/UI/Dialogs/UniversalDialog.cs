/*
 * Generic popup model that passes PopupSimpleShow data to its view and lets the view block
 * closing.
 */
using UnityEngine;
using System.Collections;
using Mellemex.Utils;
using Kiss.Network.Events;

namespace Kiss.UI.Dialogs
{
    [DialogResource("UniversalDlg", typeof(UniversalDialogView))]
    public class UniversalDialog : ADialogWithStatistics<UniversalDialogView>
    {
        public UniversalDialog() { }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
            if (parameter != null)
            {
                // A parameter of another type reaches Initialize as null through the as cast.
                var popupData = parameter as PopupSimpleShow;
                _view.Initialize(popupData);
            }
        }

        /// <summary>
        /// Called by the view for notClosed popups; clears the inherited canClose flag.
        /// </summary>
        public void BlockClosing()
        {
            canClose = false;
        }
    }
}
