/*
 * Read-only view over a Message that exposes time, msg, direction and lang. Each getter reads the
 * wrapped object on every call, so nothing is cached.
 */
using Kiss.Utils;

namespace Kiss.Dialogs
{
    public class MessageReadOnly : ReadOnlyBase<Message>
    {
        public MessageReadOnly()
            : base()
        {

        }

        public ulong time
        {
            get
            {
                return _object.time;
            }
        }

        public string msg
        {
            get
            {
                return _object.msg;
            }
        }

        public bool direction
        {
            get
            {
                return _object.direction;
            }
        }

        public string lang
        {
            get
            {
                return _object.lang;
            }
        }
    }
}
