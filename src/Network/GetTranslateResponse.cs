using Kiss.Network;
using Newtonsoft.Json;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// Json.NET fills translation and error from keys of the same names.
	/// </summary>
	public class GetTranslateResponse
	{
		[JsonProperty]
		public string translation;

		[JsonProperty]
		public string error;
	}
}
