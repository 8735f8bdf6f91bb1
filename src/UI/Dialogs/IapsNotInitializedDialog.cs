/*
 * Dialog model bound to the IapsNotInitializedDlg resource. Its OnShow only runs the base show
 * routine and adds no behaviour of its own.
 */
using System.Collections;
using Kiss.UI.Room;
using UnityEngine;
using UnityEngine.UI;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("IapsNotInitializedDlg", typeof(IapsNotInitializedDialogView))]
    public class IapsNotInitializedDialog : ADialogWithStatistics<IapsNotInitializedDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
        }
    }
}
