/*
 * Parameterless GET request that fetches the tutorial data.
 */
namespace Kiss.Network
{
	public class TutorialGetRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/tutorial/get";
			}
		}
	}
}
