/*
 * Dialog model that, after the base show routine, passes its parameter to the view only when it is
 * JoinFriendDialogData. Any other parameter leaves the view uninitialized.
 */
using System.Collections;
using Kiss.Room;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("JoinFriendDlg", typeof(JoinFriendDialogView))]
    public class JoinFriendDialog : ADialogWithStatistics<JoinFriendDialogView>
    {
        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));
            
            if(parameter is JoinFriendDialogData)
                _view.Initialize((JoinFriendDialogData) parameter);
        }
    }
}
