/*
 * Data contract for a support ticket subject, with a numeric id serialized as "subject_id" and a
 * title. It can be built empty or from both values.
 */
using System;
using System.Runtime.Serialization;

namespace Kiss.UI.Support {
    [Serializable]
    [DataContract]
    public class TicketSubject {
        [DataMember(Name = "subject_id")]
        public int subjectId;
        [DataMember]
        public string title;

        public TicketSubject()
        {}

        public TicketSubject(int subjectId, string title)
        {
            this.subjectId = subjectId;
            this.title = title;
        }

        /// <summary>
        /// Formats the subject as "subjectId=3 title=Payments". A null title prints nothing after
        /// "title=".
        /// </summary>
        override public string ToString()
        {
            return $"subjectId={subjectId} title={title}";
        }
    }
}
