/*
 * Reply to the reward collection; it adds nothing to the inherited success flag.
 */
namespace Kiss.Network
{
	public class KORRewardCollectResponse : AStatusResponse
	{
	}
}
