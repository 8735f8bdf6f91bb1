/*
 * POST request that stores the tutorial state as a plain int, with no range check in this class.
 */
using Kiss.Utils;

namespace Kiss.Network
{
	public class TutorialSetStateRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/tutorial/set_state";
			}
		}

		public int state;

		public override HTTPMethod httpMethod
		{
			get
			{
				return HTTPMethod.Post;
			}
		}
	}
}
