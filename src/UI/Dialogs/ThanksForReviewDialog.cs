/*
 * Model of the thanks-for-review dialog, tied by its DialogResource attribute to the
 * ThanksForReviewDlg resource and its view; OnShow only runs the base show.
 */
using Mellemex.Utils;
using System.Collections;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    [DialogResource("ThanksForReviewDlg", typeof(ThanksForReviewDialogView))]
    public class ThanksForReviewDialog : ADialog<ThanksForReviewDialogView>
    {
        public ThanksForReviewDialog() { }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
        }
    }
}
