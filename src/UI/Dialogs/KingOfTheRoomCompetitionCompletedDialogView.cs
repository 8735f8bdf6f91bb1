/*
 * View for that dialog, relying on the inherited auto-hiding animated appearance.
 */
namespace Kiss.UI.Dialogs
{
    public class KingOfTheRoomCompetitionCompletedDialogView : AutoHideAnimatedAppearDialogView<KingOfTheRoomCompetitionCompletedDialog>
    {
    }
}
