using Kiss.Player;
using Newtonsoft.Json;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// Has no fields and uses the base class HTTP method for the top list.
	/// </summary>
	public class TopListRequest : ServerRequestBase
	{
		public override string requestName { get { return "api/top/list"; } }
	}
}
