/*
 * View for that dialog, relying entirely on the inherited animated appearance.
 */
using Kiss.UI.Room;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    public class IapsNotInitializedDialogView : AnimatedAppearDialogView<IapsNotInitializedDialog>
    {
    }
}
