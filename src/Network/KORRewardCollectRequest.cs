/*
 * Parameterless request to the king-of-room reward endpoint; it uses the base's default GET.
 */
namespace Kiss.Network
{
	public class KORRewardCollectRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/offers/king_of_room_reward";
			}
		}
	}
}
