/*
 * Parameterless GET request for sale slides. The reply holds a template string and the list of
 * slides, both set only by deserialization.
 */
using System.Collections.Generic;
using Kiss.Config;

namespace Kiss.Network
{
	public class SaleSlidesGetRequest : ServerRequestBase
	{
		public override string requestName
		{
			get
			{
				return "api/sale/get_sale_slides";
			}
		}
	}

	public class SaleSlidesGetResponse
	{
		[Newtonsoft.Json.JsonProperty]
		public string template { get; private set; }

		[Newtonsoft.Json.JsonProperty]
		public List<SaleSlide> sales { get; private set; }
	}
}
