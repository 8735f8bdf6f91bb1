/*
 * A Json.NET data holder for one VKontakte photo item. JsonProperty on the private setters lets
 * ToObject fill them, with each size field bound to its snake_case key.
 */
using Newtonsoft.Json;

namespace Mellemex.Socnet {
	public class VkontaktePhoto {
		[JsonProperty]
		public ulong id {
			get; private set;
		}

		[JsonProperty("photo_75")]
		public string photo75 {
			get; private set;
		}

		[JsonProperty("photo_130")]
		public string photo130 {
			get; private set;
		}

		[JsonProperty("photo_604")]
		public string photo604 {
			get; private set;
		}

		[JsonProperty("photo_807")]
		public string photo807 {
			get; private set;
		}

		[JsonProperty("photo_1280")]
		public string photo1280 {
			get; private set;
		}
	}
}
