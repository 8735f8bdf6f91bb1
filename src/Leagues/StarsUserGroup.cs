/*
 * Star tracking state: StarsDays maps the keys 1, 2 and 3 to three day counts, StarsState holds
 * the current day, those counts and an end time, and GroupProfile pairs a profile with stars and
 * points; the read-only views forward each value.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

namespace Kiss.Leagues
{
    using Utils;
    using Player;

    [Serializable, DataContract]
    public class StarsDays : ReadOnlyProvider<StarsDaysReadOnly>
    {
        [DataMember(Name = "1")]
        public int first;

        [DataMember(Name = "2")]
        public int second;

        [DataMember(Name = "3")]
        public int third;
    }

    [Serializable, DataContract]
    public class StarsState : ReadOnlyProvider<StarsStateReadOnly>
    {
        [DataMember]
        public int day;

        [DataMember]
        public StarsDays stars;

        public DateTime endTime { get; private set; }

        /// <summary>
        /// Only the setter carries data: the incoming time_end value goes through
        /// DateUtils.ConvertToDateTime into endTime, while the getter returns 0, so writing this
        /// object out emits 0 for time_end.
        /// </summary>
        [DataMember(Name = "time_end")]
        private int endTimeSrlz
        {
            get { return 0; }
            set { endTime = DateUtils.ConvertToDateTime(value); }
        }
    }
    
	public class GroupProfile
	{
        public ShortProfile profile;
        public int stars;
        public int points;
	}
    
    public class StarsDaysReadOnly : ReadOnlyBase<StarsDays>
    {
        public int first { get { return _object.first; } }
        public int second { get { return _object.second; } }
        public int third { get { return _object.third; } }
    }


    public class StarsStateReadOnly : ReadOnlyBase<StarsState>
    {
        public int day { get { return _object.day; } }
        public StarsDaysReadOnly stars { get { return _object.stars.readOnly; } }
        public DateTime endTime { get { return _object.endTime; } }
    }
}
