/*
 * Show parameter for the join-friend dialog: the candidate profiles, plus the callback every
 * profile button invokes.
 */
using System;
using System.Collections.Generic;
using Kiss.Player;

namespace Kiss.UI.Dialogs
{
    public class JoinFriendDialogData
    {
        public List<ShortProfile> playersForJoin;
        public Action<ShortProfile> onUserPressed;
    }
}
