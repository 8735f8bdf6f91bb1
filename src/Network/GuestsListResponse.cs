/*
 * Reads guests from the list key; the list starts empty, so a missing key leaves it empty.
 */
using Kiss.Player;
using Newtonsoft.Json;

namespace Kiss.Network
{
    public class GuestsListResponse
    {
        [JsonProperty("list")]
        public System.Collections.Generic.List<Guest> guests = new System.Collections.Generic.List<Guest>();
    }
}
