/*
 * Deserialized settings with an active flag and a minimum value read from the "min_kiss" key.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;


namespace Kiss.Config
{
    [Serializable, DataContract]
    public class OfflineRoomConfig
    {
        [DataMember(Name = "min_kiss")]
        public int minkiss { get; private set; }

        [DataMember]
        public bool active { get; private set; }
    }
}
