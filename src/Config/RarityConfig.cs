/*
 * Deserialized rarity entry: a numeric id and a name read from the "rarity" key.
 */
using System;
using System.Runtime.Serialization;
using Kiss.Artifacts;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class RarityConfig
    {
        [DataMember]
        public uint id { get; private set; }

        [DataMember(Name = "rarity")]
        public string name { get; private set; }
    }
}
