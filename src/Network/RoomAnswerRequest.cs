/*
 * GET request that sends the player's room answer to the server as an int code.
 */
using Kiss.Room;

namespace Kiss.Network
{
	public class RoomAnswerRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/room/answer";
			}
		}

		public int answer;

		/// <summary>
		/// Maps PlayerAnswer.No to 2 and every other value to 1, so any new enum member would be
		/// sent as 1.
		/// </summary>
		public RoomAnswerRequest(PlayerAnswer answer)
		{
			if (answer == PlayerAnswer.No)
			{
				this.answer = 2;
			}
			else
			{
				this.answer = 1;
			}
		}
	}
}
