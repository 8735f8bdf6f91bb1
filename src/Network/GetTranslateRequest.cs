using Kiss.Network;
using Kiss.Utils;
using Newtonsoft.Json;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// text, from, to and place are serialized under keys of the same names and sent by POST.
	/// </summary>
	public class GetTranslateRequest : ServerRequestBase
	{
		[JsonProperty]
		public string text;

		[JsonProperty]
		public string from;

		[JsonProperty]
		public string to;

		[JsonProperty]
		public string place;

		public override string requestName { get { return "api/translator/translate"; } }

		public override HTTPMethod httpMethod { get { return HTTPMethod.Post; } }
	}
}
