/*
 * Reply whose result property holds the tutorial data, set only by deserialization.
 */
using Kiss.Room;
using Newtonsoft.Json;

namespace Kiss.Network
{
	public class TutorialGetResponse
	{
		[JsonProperty]
		public TutorialData result { get; private set; }
	}
}
