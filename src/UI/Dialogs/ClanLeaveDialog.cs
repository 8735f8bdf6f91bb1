/*
 * Carries the texts, candidate players and button callback for the clan leave dialog, and hands
 * them to its view. OnShow waits for the base show to finish. It then initializes the view only
 * when the parameter is a ClanLeaveDialogData; any other parameter leaves the view uninitialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    
    public class ClanLeaveDialogData
    {
        public string title;
        public string description;
        public string button;

        public List<Player.Profile> playersForOwnerPosition;
        public Action<Player.Profile> onButtonPressed;
    }

    [DialogResource("ClanLeaveDialog", typeof(ClanLeaveDialogView))]
    public class ClanLeaveDialog:ADialogWithStatistics<ClanLeaveDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            if (parameter is ClanLeaveDialogData)
            {
                _view.Initialize((ClanLeaveDialogData)parameter);
            }
        }
    } 
}
