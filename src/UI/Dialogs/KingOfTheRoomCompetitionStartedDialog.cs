/*
 * Dialog model that exposes the king-of-the-room profit percentage to its view. The value is read
 * from the game config on each access.
 */
namespace Kiss.UI.Dialogs
{
    [DialogResource("KingOfTheRoomCompetitionStartedDlg", typeof(KingOfTheRoomCompetitionStartedDialogView))]
    public class KingOfTheRoomCompetitionStartedDialog : ADialog<KingOfTheRoomCompetitionStartedDialogView>
    {
        public int Profit { get { return _game.gameConfig.kingOfTherRoomConfig.profitPercent; } }
    }
}
