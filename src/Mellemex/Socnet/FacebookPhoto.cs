/*
 * Json.NET shapes for a Graph photo: an id plus image links, each with height, width and source,
 * filled through private JsonProperty setters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Mellemex.Socnet
{
	public class FacebookPhoto
	{
		[JsonProperty]
		public string id { get; private set; }

		[JsonProperty]
		public List<FacebookPhotoLink> images { get; private set; }
	}

	public class FacebookPhotoLink
	{
		[JsonProperty]
		public int height { get; private set; }

		[JsonProperty]
		public int width { get; private set; }

		[JsonProperty]
		public string source { get; private set; }
	}
}
