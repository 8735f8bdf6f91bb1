/*
 * Carries the texts and yes/no callbacks for a confirmation dialog and forwards them to its view.
 * After the base show completes, OnShow initializes the view only when the parameter is a
 * ClanRemoveParticipaterData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    public class ClanRemoveParticipaterData
    {
        public string title;
        public string description;
        public string buttonYes;
        public string buttonNo;
        
        public Action onButtonYesPressed;
        public Action onButtonNoPressed;
    }

    [DialogResource("ClanRemoveParticipaterMessageDialog", typeof(ClanRemoveParticipaterMessageDialogView))]
    public class ClanRemoveParticipaterMessageDialog:ADialogWithStatistics<ClanRemoveParticipaterMessageDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            // Any other parameter type leaves the view with its previous texts and listeners.
            if (parameter is ClanRemoveParticipaterData data)
            {
                _view.Initialize(data);
            }
        }
    } 
}
