/*
 * View of the thanks-for-review dialog, with all behaviour inherited from
 * AnimatedAppearDialogView.
 */
namespace Kiss.UI.Dialogs
{
    public class ThanksForReviewDialogView : AnimatedAppearDialogView<ThanksForReviewDialog>
    {
        public ThanksForReviewDialogView() : base()
        {
        }
    }
}
