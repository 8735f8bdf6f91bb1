/*
 * View for the promo: its button opens the leagues screen through the model, then hides the
 * dialog.
 */
using Kiss.UI.Leagues;
using Kiss.Utils;

namespace Kiss.UI.Dialogs
{
    public class LeagueStarsPromoDialogView : AnimatedAppearDialogView<LeagueStarsPromoDialog>
    {
        public void OnShowLeaguePressed()
        {
            _model.GoToLeagueScreen();
            Hide();
        }
    }
}
