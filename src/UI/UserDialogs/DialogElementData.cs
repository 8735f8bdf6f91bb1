using System;
using Kiss.Dialogs;
using Kiss.UI.Scroller;

namespace Kiss.UI.UserDialogs
{
    [Serializable]
    public class DialogElementData : IScrollElementData
    {
        public Dialog dialog;
    
        public override string type { get { return "DialogView"; } }
    }
}
