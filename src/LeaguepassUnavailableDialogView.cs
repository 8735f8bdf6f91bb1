/*
 * Shows a dialog saying the league pass is unavailable. Its only runtime content is a description
 * text that Initialize sets.
 */
using Kiss.UI.Dialogs;
using UnityEngine;
using UnityEngine.UI;

public class LeaguepassUnavailableDialogView : AnimatedAppearDialogView<LeaguepassUnavailableDialog>
{
    [SerializeField]
    Text _description;

    public void Initialize(string descriptionMsg)
    {
        _description.text = descriptionMsg;
    }
}
