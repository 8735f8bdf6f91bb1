/*
 * Serializable record of one sticker action: its id under the JSON name action_id, a count and a
 * description text.
 */
using System;
using System.Runtime.Serialization;

using Kiss.Utils;


namespace Kiss.Albums
{
    [Serializable]
    [DataContract]
    public class StickerAction : ReadOnlyProvider<StickerActionReadOnly>
    {
        [DataMember(Name = "action_id")]
        public int actionId;

        [DataMember]
        public int count;

        [DataMember]
        public string description;
    }
}
