/*
 * Deserialized settings with a count and a request cooldown; the cooldown is read from the
 * "cooldown_request" key.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class InteractionsTopConfig
    {
        [DataMember(Name = "cooldown_request")]
        public int cooldownRequest { get; private set; }

        [DataMember] public int count { get; private set; }
    }
}
