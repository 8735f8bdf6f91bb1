/*
 * Read-only view of one user's dialog. It exposes userId, and on each access the base helper wraps
 * the messages as MessageReadOnly views.
 */
using System.Collections.ObjectModel;
using Kiss.Utils;

namespace Kiss.Dialogs
{
    public class PersonalDialogDataReadOnly : ReadOnlyBase<PersonalDialogData>
    {
        public ulong userId
        {
            get
            {
                return _object.userId;
            }
        }

        public ReadOnlyCollection<MessageReadOnly> messages
        {
            get
            {
                return GetReadOnlyCollection<Message, MessageReadOnly>(_object.messages);
            }
        }
    }
}
