using Newtonsoft.Json;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// notEnoughProduct maps to "not_enough_product". The setters are private, so only
	/// deserialization fills them.
	/// </summary>
	public class RotateWheelResponse
	{
		[JsonProperty]
		public bool result { get; private set; }

		[JsonProperty]
		public int wheelGiftId { get; private set; }

		[JsonProperty("not_enough_product")]
		public int notEnoughProduct { get; private set; }
	}
}
