/*
 * Describes a wheel product from config: a description, a code, and a list of packs. Each
 * WheelProductPack pairs an integer count with an integer cost, both keyed by their property
 * names.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Kiss.Config
{
    [DataContract]
    [System.Serializable]
    public class WheelProduct
    {
        public string name { get; private set; }
        [DataMember]
        public string description { get; private set; }
        [DataMember]
        public string code { get; private set; }
        [DataMember]
        public List<WheelProductPack> packs { get; private set; }
    }

    [DataContract]
    [System.Serializable]
    public class WheelProductPack
    {
        [DataMember]
        public int count { get; private set; }
        [DataMember]
        public int cost { get; private set; }
    }
}
