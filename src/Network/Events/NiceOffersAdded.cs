/*
 * The nice_offers.added event; under DataContract only the DataMember offers list is read, under
 * its own name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Network.Events;
using Newtonsoft.Json;

namespace Kiss.Network.Events
{
	[EventMethodName("nice_offers.added")]
	[DataContract]
    public class NiceOffersAdded : IEvent
	{
		[DataMember]
        public List<Config.NiceOffersActive> offers { get; private set; }
    }
}
