using Mellemex.Utils;
using Kiss.Player;
using Kiss.UI.Dialogs;
using Kiss.Network.ServerRequests;
using Kiss.Analytics;
using Kiss.Utils;
using Kiss.Network;
using Kiss.Statistics;
using Kiss.UI.Modes;

namespace Kiss.UI.Dialogs
{
    [DialogResource("CantFindRoomDlg", typeof (CantFindRoomDialogView))]
    public class CantFindRoomDialog : ADialogWithStatistics<CantFindRoomDialogView>
    {
        
    }
}
