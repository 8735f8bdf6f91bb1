/*
 * Holds one setting read from the "novice_timeout" key.
 */
using System;
using System.Runtime.Serialization;

namespace Kiss.Config {

    [Serializable]
    [DataContract]
    public class AdsConfig {
        [DataMember(Name = "novice_timeout")]
        public ulong noviceTimeout;
    }

}
