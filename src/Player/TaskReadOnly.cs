/*
 * Describes a player task as a data contract: its id, title, state flags, subtasks with progress
 * and gift ids, and prize products. Properties have private setters, so after deserialization only
 * the update methods change subtasks, the finish state and cancellability. TaskReadOnly wraps a
 * Task passed to its constructor and forwards each getter to it.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Utils;


namespace Kiss.Player {
    [Serializable]
    [DataContract]
    public class Task {
        [DataMember]
        public uint taskId { get; private set; }

        [DataMember]
        public string title { get; private set; }
    
        [DataMember]
        public bool inProgress { get; private set; }

        [DataMember]
        public bool isFinished { get; private set; }
    
        [DataMember]
        public bool isProgressNeeded { get; private set; }

        [DataMember]
        public bool isCanCancel { get; private set; }

        /// <summary>
        /// True only for the task whose id is 36.
        /// </summary>
        public bool isLeagueTask {
            get {
                return taskId == 36;
            }
        }

        [DataMember]
        public List<Subtask> subtasks { get; private set; }

        /// <summary>
        /// Read by rewards. If it is null, rewards throws, because Select rejects a null source.
        /// </summary>
        [DataMember]
        public List<Products> prizes;

        /// <summary>
        /// Builds a new list of read-only wrappers on every call.
        /// </summary>
        public List<ProductsReadOnly> rewards {
            get {
                return prizes.Select(product => product.readOnly).ToList();
            }
        }

        /// <summary>
        /// Stops at the first subtask that has at least one gift id. Subtasks with none, then one
        /// with {4}, give true. A null subtasks list throws in the foreach.
        /// </summary>
        public bool isNeedHelp {
            get {
                foreach (Subtask subtask in subtasks) {
                    if (subtask.giftIds != null && subtask.giftIds.Count > 0) {
                        return true;
                    }
                }
                return false;
            }
        }
        

        /// <summary>
        /// Stores the caller's list itself without copying, so later edits to that list reach this
        /// task.
        /// </summary>
        public void UpdateSubtasks(List<Subtask> newSubtasks) {
            subtasks = newSubtasks;
        }

        public void ChangeFinishState(bool isFinished) {
            this.isFinished = isFinished;
        }

        public void UpdateIsCanCancel(bool isCanCancel) {
            this.isCanCancel = isCanCancel;
        }
    }

    [Serializable]
    [DataContract]
    public class Subtask {
        [DataMember]
        public string paramId { get; private set; }

        [DataMember]
        public uint count { get; private set; }

        [DataMember]
        public string description { get; private set; }

        [DataMember]
        public uint total { get; private set; }

        [DataMember]
        public List<uint> giftIds { get; private set; }
    }

    /// <summary>
    /// Unlike the other read-only wrappers here, it takes its Task through the constructor. Its
    /// subtasks getter returns the task's live mutable list and its Subtask objects.
    /// </summary>
    public class TaskReadOnly {
        protected Task _task;

        public TaskReadOnly(Task task) {
            _task = task;
        }

        public uint taskId {
            get {
                return _task.taskId;
            }
        }

        public string title {
            get {
                return _task.title;
            }
        }

        public bool isFinished {
            get {
                return _task.isFinished;
            }
        }

        public bool inProgress {
            get {
                return _task.inProgress;
            }
        }

        public bool isProgressNeeded {
            get {
                return _task.isProgressNeeded;
            }
        }

        public bool isLeagueTask {
            get {
                return _task.isLeagueTask;
            }
        }

        public bool isCanCancel {
            get {
                return _task.isCanCancel;
            }
        }

        public List<Subtask> subtasks {
            get {
                return _task.subtasks;
            }
        }

        public List<ProductsReadOnly> rewards {
            get {
                return _task.rewards;
            }
        }

        public bool isNeedHelp {
            get {
                return _task.isNeedHelp;
            }
        }
    }
}
