/*
 * Binds a date string to a scroll-list element of type "MsgDate" by writing it into the element's
 * text field when the widget is set up.
 */
using UnityEngine;

namespace Kiss.UI
{
    public class CrossDateData : IScrollElementData
    {
        public string msgDate;

        public override string type => "MsgDate";
    }

    public class CrossDateWidget : IScrollElementWidget
    {
        [SerializeField] private TextWithImages _dateTxt;

        public override void SetupData(IScrollElementData data)
        {
            var msgData = data as CrossDateData;

            _dateTxt.textWithImages = msgData.msgDate;
        }
    }
}
