/*
 * Request with no fields sent to api/svip/give_rewards.
 */
using Kiss.Network;
using UnityEngine;

namespace Kiss.Network
{
	public class SuperVipGetReward : ServerRequestBase
	{
		public override string requestName
		{
			get { return "api/svip/give_rewards"; }
		}
	}
}
