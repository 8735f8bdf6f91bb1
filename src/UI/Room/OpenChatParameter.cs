/*
 * Holds one read-only profile, the sender's, as a parameter object.
 */
using Kiss.Player;

namespace Kiss.UI.Room
{
    public class OpenChatParameter
    {
        public ProfileReadOnly senderProfile;
    }
}
