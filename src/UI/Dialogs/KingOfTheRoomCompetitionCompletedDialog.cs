/*
 * Dialog model bound to the KingOfTheRoomCompetitionCompletedDlg resource, with no behaviour of
 * its own.
 */
namespace Kiss.UI.Dialogs
{
    [DialogResource("KingOfTheRoomCompetitionCompletedDlg", typeof(KingOfTheRoomCompetitionCompletedDialogView))]
    public class KingOfTheRoomCompetitionCompletedDialog : ADialog<KingOfTheRoomCompetitionCompletedDialogView>
    {
    }
}
