/*
 * Describes a daily task as read from serialized data: the task adds a title, a description, a
 * target UI key, a prize and options to the fields it inherits, and the options point on to a list
 * of gift ids and a collection reference. Members with no explicit Name use their own property
 * names as keys.
 */
namespace Kiss.Config
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using Kiss.Basic;
    [System.Serializable]
    [DataContract]
    public class DailyTaskData : DailyTaskDataShort
    {
        /// <summary>
        /// Left out of serialization, so this field only holds status that code sets after the data
        /// is loaded.
        /// </summary>
        [IgnoreDataMember]
        public DailyTaskStatus dailyTaskStatus;

        [DataMember]
        public string title { get; private set; }
        [DataMember]
        public string description { get; private set; }
        [DataMember (Name = "target_ui")]
        public string targetUi { get; private set; }
        [DataMember]
        public PrizesBasic prize { get; private set; }
        [DataMember]
        public DailyTaskOptions options { get; private set; }
    }

    [System.Serializable]
    [DataContract]
    public class DailyTaskOptions
    {
        [DataMember (Name = "button_text")]
        public string buttonText { get; private set; }
        [DataMember (Name = "gifts_id")]
        public List<int> giftsId { get; private set; }
        [DataMember]
        public DailyTaskCollection collection { get; private set; }
    }

    [System.Serializable]
    [DataContract]
    public class DailyTaskCollection
    {
        [DataMember]
        public int id { get; private set; }
        [DataMember]
        public string type { get; private set; }
    }
}
