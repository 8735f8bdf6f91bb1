/*
 * Describes one wheel sector read from config: an integer id, type and count, plus a flag for
 * showing the sector in room chat.
 */
using System.Runtime.Serialization;

namespace Kiss.Config
{
    [DataContract]
    [System.Serializable]
    public class WheelSector
    {
        [DataMember]
        public int id { get; private set; }
        [DataMember]
        public int type { get; private set; }
        [DataMember]
        public int count { get; private set; }
        [DataMember]
        public bool showInRoomChat { get; private set; }
    }
}
