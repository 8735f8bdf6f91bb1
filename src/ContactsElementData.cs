/*
 * Scroll list item data that holds one contact's short profile for a ContactsElementWidget.
 */
using Kiss.Player;

public class ContactsElementData : Kiss.UI.IScrollElementData
{
    public ShortProfile userInfo = null;

    public override string type
    {
        get { return "ContactsElement"; }
    }
}
