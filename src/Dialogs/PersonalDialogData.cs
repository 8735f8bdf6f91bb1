/*
 * Messages exchanged with one user, keyed by userId; the list starts empty rather than null.
 */
using System.Collections.Generic;

using Kiss.Utils;

namespace Kiss.Dialogs
{
    [System.Serializable]
    public class PersonalDialogData : ReadOnlyProvider<PersonalDialogDataReadOnly>
    {
        public ulong userId;
        public List<Message> messages = new List<Message>();
    }
}
