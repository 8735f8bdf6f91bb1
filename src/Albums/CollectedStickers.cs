/*
 * Serializable record of how many copies of one sticker were collected, paired with a
 * CollectedStickersReadOnly view.
 */
using System;
using System.Runtime.Serialization;

using Kiss.Utils;


namespace Kiss.Albums
{
    [Serializable]
    [DataContract]
    public class CollectedStickers : ReadOnlyProvider<CollectedStickersReadOnly>
    {
        [DataMember(Name = "sticker_id")]
        public int stickerId;

        [DataMember]
        public int count;
    }
}
