/*
 * Deserialized switches for the places where quick messages are enabled: room, profile, personal,
 * clan and shared. Each is read from an "enabled_" key.
 */
using System;
using System.Runtime.Serialization;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class QuickMessagesEnabledPlaces
    {
        [DataMember(Name = "enabled_room")]
        public bool roomEnabled;

        [DataMember(Name = "enabled_profile")]
        public bool profileEnabled;

        /// <summary>
        /// The property is named privateEnabled but reads the "enabled_personal" key.
        /// </summary>
        [DataMember(Name = "enabled_personal")]
        public bool privateEnabled;

        [DataMember(Name = "enabled_clan")]
        public bool clanEnabled;

        [DataMember(Name = "enabled_shared")]
        public bool sharedEnabled;
    }
}
