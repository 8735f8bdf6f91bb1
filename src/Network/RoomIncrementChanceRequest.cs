/*
 * Parameterless GET request to the room incrementChance endpoint.
 */
using Kiss.Utils;

namespace Kiss.Network
{
	public class RoomIncrementChanceRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/room/incrementChance";
			}
		}
	}
}
