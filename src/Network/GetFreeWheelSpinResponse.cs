using Newtonsoft.Json;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// resultCode maps to "result_code". The other properties use their own names as JSON keys.
	/// </summary>
	public class GetFreeWheelSpinResponse
	{
		[JsonProperty]
		public int result { get; private set; }

		[JsonProperty("result_code")]
		public int resultCode { get; private set; }

		[JsonProperty]
		public ulong spinCount { get; private set; }

		[JsonProperty]
		public ulong leftTimeForFreeSpin { get; private set; }
	}
}
