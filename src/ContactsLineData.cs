/*
 * Scroll list row data that groups the contacts shown side by side in one ContactsLineWidget.
 */
using System.Collections.Generic;

public class ContactsLineData : Kiss.UI.IScrollElementData
{
    public List<ContactsElementData> contactsElementData = new List<ContactsElementData>();

    public override string type
    {
        get { return "ContactsLine"; }
    }
}
