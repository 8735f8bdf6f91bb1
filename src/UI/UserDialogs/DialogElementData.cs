/*
 * Scroll list entry that wraps one chat dialog and reports its element type as "DialogView".
 */
using System;
using Kiss.Dialogs;

namespace Kiss.UI.UserDialogs
{
    [Serializable]
    public class DialogElementData : IScrollElementData
    {
        public Dialog dialog;
    
        public override string type { get { return "DialogView"; } }
    }
}
