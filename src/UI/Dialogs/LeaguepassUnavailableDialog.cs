/*
 * Opens the league pass unavailable dialog and passes its show parameter to the view as the
 * description text.
 */
using UnityEngine;
using System.Collections;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("LeaguepassUnavailableDlg", typeof(LeaguepassUnavailableDialogView))]
    public class LeaguepassUnavailableDialog : ADialogWithStatistics<LeaguepassUnavailableDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
            // This runs only after the base show step has finished, and the parameter is turned
            // into text with ToString.
            _view.Initialize(parameter.ToString());
        }
    }
}
