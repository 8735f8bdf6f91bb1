/*
 * POST request to the sale-check endpoint, and the reply that carries a list of magic box packs.
 */
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class CheckSalesRequest : ServerRequestBase
	{
		[JsonIgnore]
		public override string requestName
		{
			get { return "api/sale/check_sales"; }
		}

		[JsonIgnore]
		public override HTTPMethod httpMethod
		{
			get { return HTTPMethod.Post; }
		}

		/// <summary>
		/// Has no JsonIgnore, so Newtonsoft writes it by default; it is false unless the caller
		/// sets it.
		/// </summary>
		public bool magicbox = false;
	}

	public class CheckSalesResponse
	{
		[JsonProperty]
		public System.Collections.Generic.List<Kiss.Config.MagicBox> magicBoxPacks { get; private set; }
	}
}
