/*
 * Parameterless GET request to the room fetch endpoint.
 */
namespace Kiss.Network
{
	public class RoomGetRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/room/get";
			}
		}
	}
}
