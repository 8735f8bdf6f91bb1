/*
 * Help dialog model. After the base show routine, it stores an int parameter as the maximum prize
 * and then initializes the view. The view reads the profit percentage from config and the stored
 * maximum prize.
 */
using System.Collections;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("KingOfTheRoomHelpDlg", typeof(KingOfTheRoomHelpDialogView))]
    public class KingOfTheRoomHelpDialog : ADialogWithStatistics<KingOfTheRoomHelpDialogView>
    {
	    private int _maxPrize;

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
	        yield return state.SafeContinue(base.OnShow(state, parameter));
            // A non-int parameter keeps the previous value, which starts at 0, and a 0 hides the
            // max-prize rule in the view.
            if (parameter is int)
	            _maxPrize = (int) parameter;
            _view.Initialize();
        }

        public int profit
        {
	        get { return _game.gameConfig.kingOfTherRoomConfig.profitPercent; }
        }

        public int maxPrize
        {
	        get { return _maxPrize;  }
        }
    }
}
