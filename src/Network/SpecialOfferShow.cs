/*
 * Incoming "offers.waste_coins" event carrying coin and point counts and a float coefficient, all
 * set only by deserialization.
 */
using Newtonsoft.Json;

namespace Kiss.Network {
    [Events.EventMethodName("offers.waste_coins")]
    public class SpecialOfferShow : Events.IEvent {
        [JsonProperty]
        public ulong coins { get; private set; }

        [JsonProperty]
        public ulong points { get; private set; }

        [JsonProperty]
        public float coeff { get; private set; }
    }
}
