/*
 * Sends a player's answer about a user to api/room/novice_offline_answer as a number plus the user
 * id.
 */
using Kiss.Network;
using Kiss.Room;

namespace Kiss.Network
{
    public class OfflineRoomAnswerRequest : ServerRequestBase
    {
        public int      answer;
        public ulong    userId;

        public override string requestName
        {
            get { return "api/room/novice_offline_answer"; }
        }

        public OfflineRoomAnswerRequest(PlayerAnswer answer, ulong userId)
        {
            // Like is sent as 2; every other answer is sent as 1.
            if (answer == PlayerAnswer.Like)
            {
                this.answer = 2;
            }
            else
            {
                this.answer = 1;
            }

            this.userId      = userId;
        }
    }
}
