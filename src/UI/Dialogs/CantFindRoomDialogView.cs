/*
 * View for that dialog; it adds nothing to the standard animated appear and hide.
 */
using Mellemex.Utils;
using Kiss.UI.Dialogs;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Player;
using Kiss.Network;
using Kiss.Statistics;

namespace Kiss.UI.Dialogs
{
    public class CantFindRoomDialogView : AnimatedAppearDialogView<CantFindRoomDialog>
    {
    }
}
