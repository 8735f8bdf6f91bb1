/*
 * Parameterless GET request to the room search endpoint.
 */
namespace Kiss.Network
{
	public class RoomSearchRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/room/search";
			}
		}
	}
}
