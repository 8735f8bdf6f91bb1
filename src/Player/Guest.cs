/*
 * A guest entry of a profile, time and count, with a read-only view; the view's user getter reads
 * user.readOnly, so a null user throws.
 */
using Kiss.Utils;

namespace Kiss.Player
{
    public class Guest : ReadOnlyProvider<GuestReadOnly>
    {
        public ShortProfile user;
        public ulong time;
        public uint count;

        public Guest() {}
    }

    public class GuestReadOnly : ReadOnlyBase<Guest>
    {
        public ShortProfileReadOnly user { get { return _object.user.readOnly; } }
        public ulong time { get { return _object.time; } }
        public uint count { get { return _object.count; } }
    }
}
