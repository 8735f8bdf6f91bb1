/*
 * Defines daily task data in a short form and a full form. DailyTaskConfig derives from the short
 * form and redeclares tasks with the new modifier under the same "tasks_data" key, so the two
 * tasks fields are separate. Code holding a DailyTaskConfigShort reference reads the base field,
 * not the derived list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Basic;

namespace Kiss.Config {

    [Serializable]
    [DataContract]
    public class DailyTaskConfigShort {
        [DataMember(Name = "tasks_data")] public List<DailyTaskDataShort> tasks;

        [DataMember(Name = "finish_time")] public long finishTime;

        [DataMember(Name = "reward_collected")] public bool rewardCollected;

        [DataMember(Name = "available_daily_tasks")] public int availableDailyTasks;
    }

    [Serializable]
    [DataContract]
    public class DailyTaskConfig : DailyTaskConfigShort{

        /// <summary>
        /// This field hides the base field rather than overriding it, so which list is seen depends
        /// on the static type of the reference.
        /// </summary>
        [DataMember(Name = "tasks_data")] public new List<DailyTaskData> tasks;
        
        [DataMember(Name = "super_prize")] 
        public PrizesBasic superPrize { get; private set; }
    }

    [Serializable]
    [DataContract]
    public class DailyTaskDataShort {
        [DataMember(Name = "id")] public uint taskId;
        
        [DataMember] public bool enabled;

        [DataMember(Name = "reward_collected")]
        public bool rewardCollected;

        [DataMember(Name = "total_stages")] public int totalStages;

        [DataMember(Name = "completed_stages")]
        public int completedStages;
    }
}
