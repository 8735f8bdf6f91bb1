/*
 * Deserialized quick message set: a caption and a list of messages, each with an id and separate
 * male and female texts.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace Kiss.Config
{
    [Serializable, DataContract]
    public class QuickMessagesConfig
    {
        [DataMember]
        public string caption;
        [DataMember]
        public List<QuickMessageData> list;
    }

    [Serializable, DataContract]
    public class QuickMessageData
    {
        [DataMember]
        public string msgId;
        [DataMember]
        public string txtMale;
        [DataMember]
        public string txtFemale;
    }
}
