/*
 * Internal show parameter for the round-win dialog: the scores to award and a callback run when
 * the dialog hides.
 */
using System;

namespace Kiss.UI.Dialogs
{
    internal class KingOfTheRoomRoundWinDialogData
    {
        public KingOfTheRoomRoundWinDialogData(int scores, Action onClose)
        {
            this.scores = scores;
            this.onClose = onClose;
        }

        public Action onClose { get; private set; }
        public int scores { get; private set; }
    }
}
