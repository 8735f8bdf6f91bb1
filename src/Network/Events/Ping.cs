/*
 * Shapes for the "ping.send" event: an incoming event whose response maps "result" to sales info,
 * and an outgoing payload whose id and method both default to that same name.
 */
using Kiss.Sales;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Kiss.Network.Events
{
    [EventMethodName("ping.send")]
    public class Ping : IEvent
    {
        [JsonProperty]
        public Response response { get; private set; }
    }

    [Serializable]
    [DataContract]
    public class Response
    {
        [JsonProperty("result")]
        public SalesInfo salesInfo { get; private set; }
    }

    public class PingData
    {
        public SalesStatus data;

        public string id = "ping.send";

        public string method = "ping.send";
    }
}
