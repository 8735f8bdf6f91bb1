/*
 * Declares the "can't find room" dialog, tying the CantFindRoomDlg resource to its view, with no
 * behavior beyond the statistics base.
 */
using Mellemex.Utils;
using Kiss.Player;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using Kiss.Network;
using Kiss.Statistics;

namespace Kiss.UI.Dialogs
{
    [DialogResource("CantFindRoomDlg", typeof (CantFindRoomDialogView))]
    public class CantFindRoomDialog : ADialogWithStatistics<CantFindRoomDialogView>
    {
        
    }
}
