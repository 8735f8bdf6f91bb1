/*
 * Keeps the player's task list, sends finish and skip requests to the backend, and merges the
 * server's reply back into the list. SetupDependencies must run before anything that uses the
 * backend connection or the daily task controller. FinishTask and SkipTask drop the task locally
 * first. They then run a background request, and on success UpdateTasks merges the reply and
 * raises onTasksUpdated. PlayerTasksReadOnly wraps a Tasks instance, hands out TaskReadOnly copies
 * and re-raises its two events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.Network;
using Kiss.Player;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.Stats
{
    [Serializable]
    public class Tasks : ReadOnlyProvider<PlayerTasksReadOnly>
    {
        /// <summary>
        /// Active tasks. The read-only view's tasks property returns null when this list is null,
        /// but taskCount expects it to be set.
        /// </summary>
        public List<Task> tasks;

        private BackendConnection _backendConnection;
        private DailyTaskController _dailyTaskController;

        public int taskCount
        {
            get
            {
                // Daily tasks count only when the config enables them. With 3 tasks here and 2
                // daily tasks, the count is 5 when enabled and 3 when not.
                if (SingletonMonoBehaviour<GameConfig>.instance.dailyTaskEnabled)
                {
                    return tasks.Count + _dailyTaskController.dailyTasksCount;
                }
                else
                {
                    return tasks.Count;
                }
            }
        }

        public event Action onTasksUpdated;
        public event Action<Task> onTaskFinished;

        public void SetupDependencies(BackendConnection connection, DailyTaskController dailyTaskController)
        {
            _backendConnection = connection;
            _dailyTaskController = dailyTaskController;
            // Removing the handler before adding it keeps one subscription if SetupDependencies
            // runs more than once with the same controller.
            _dailyTaskController.onStatusUpdate -= OnStatusUpdate;
            _dailyTaskController.onStatusUpdate += OnStatusUpdate;
        }
        
        /// <summary>
        /// Changes only the first task with a matching id; an unknown id changes nothing and raises
        /// no event.
        /// </summary>
        public void UpdateTask(uint taskId, List<Subtask> subtasks, bool isFinished)
        {
            foreach (var t in tasks)
            {
                if (t.taskId == taskId)
                {
                    t.ChangeFinishState(isFinished);
                    t.UpdateSubtasks(subtasks);
                    // The update event fires before the finished event, so onTaskFinished
                    // listeners see the task's new state and subtasks.
                    FireUpdateEvent();
                    if (isFinished)
                    {
                        FireTaskFinishedEvent(t);
                    }

                    break;
                }
            }
        }

        public void FinishTask(uint taskId)
        {
            // The task is removed locally even without a backend connection, so it leaves the list
            // whether or not a request is sent.
            tasks.RemoveAll(currentTask => currentTask.taskId == taskId);
            
            if (_backendConnection == null) return;

            // The request runs as a background task, so this method returns before the server
            // answers.
            var task = new FunctionalTaskWithParameter<uint>(FinishTaskRequest, taskId);
            task.Start();
        }

        private IEnumerator FinishTaskRequest(ProgressState state, uint taskId)
        {
            // Gives 0.9 of the parent progress to the server call.
            var subState = state.SubProgressWithResult<TaskFinishResponse>(0.9f);

            yield return subState.SafeContinue(
                _backendConnection.SendServerRequestAsync<TaskFinishRequest, TaskFinishResponse>(
                    subState,
                    new TaskFinishRequest {taskId = taskId}
                )
            );

            // On failure nothing is merged and the task stays removed locally, but the parent
            // state is still completed.
            if (subState.isSuccess)
            {
                UpdateTasks(subState.result.tasks, subState.result.availableDailyTasks);
            }

            state.Complete();
        }

        public void SkipTask(uint taskId)
        {
            tasks.RemoveAll(currentTask => currentTask.taskId == taskId);
            
            if (_backendConnection == null) return;
            
            var task = new FunctionalTaskWithParameter<uint>(SkipTaskRequest, taskId);
            task.Start();
        }
        
        public void OpenGiftAndCollectionShop(string uiTarget)
        {
            _dailyTaskController.OpenGiftCollectionShop(uiTarget);
        }
        
        private void FireUpdateEvent()
        {
            if (onTasksUpdated != null)
                onTasksUpdated();
        }

        private void FireTaskFinishedEvent(Task task)
        {
            if (onTaskFinished != null)
            {
                onTaskFinished(task);
            }
        }

        /// <summary>
        /// Same flow as FinishTaskRequest, using the skip request and response types.
        /// </summary>
        private IEnumerator SkipTaskRequest(ProgressState state, uint taskId)
        {
            var subState = state.SubProgressWithResult<TaskSkipResponse>(0.9f);

            yield return subState.SafeContinue(
                _backendConnection.SendServerRequestAsync<TaskSkipRequest, TaskSkipResponse>(
                    subState,
                    new TaskSkipRequest {taskId = taskId}
                )
            );

            if (subState.isSuccess)
            {
                UpdateTasks(subState.result.tasks, subState.result.availableDailyTasks);
            }

            state.Complete();
        }

        /// <summary>
        /// Merges rather than replaces: tasks missing from the reply are kept, new ids are
        /// appended, and known ids get only their cancel flag copied. For example, local ids [1, 2]
        /// and reply ids [2, 3] give [1, 2, 3], with task 2's cancel flag refreshed.
        /// </summary>
        private void UpdateTasks(List<Task> newTasks, int hasAvailableDailyTask)
        {
            foreach (var newTask in newTasks)
            {
                var task = tasks.Find(x => x.taskId == newTask.taskId);

                if (task == null)
                {
                    tasks.Add(newTask);
                }
                else
                {
                    task.UpdateIsCanCancel(newTask.isCanCancel);
                }
            }

            // Hands the reply's availableDailyTasks value to the daily task controller before the
            // update event is raised.
            _dailyTaskController.DailyTaskCountUpdate(hasAvailableDailyTask);
            
            FireUpdateEvent();
        }
        
        /// <summary>
        /// Daily task status changes reach listeners through the same onTasksUpdated event as
        /// changes to the list.
        /// </summary>
        private void OnStatusUpdate()
        {
            FireUpdateEvent();
        }
    }

    public class PlayerTasksReadOnly : ReadOnlyBase<Tasks>
    {
        public event Action onTasksUpdated;
        public event Action<TaskReadOnly> onTaskFinished;
        
        /// <summary>
        /// Builds a new list of TaskReadOnly wrappers on each read, so a caller that needs it
        /// repeatedly should keep one result; returns null when the underlying list is null.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<TaskReadOnly> tasks { get { return _object.tasks == null ? null : _object.tasks.Select(x => new TaskReadOnly(x)).ToList().AsReadOnly(); } }
        
        public int taskCount { get => _object.taskCount; }

        public PlayerTasksReadOnly()
        {
           
        }
        
        /// <summary>
        /// Detaches the forwarders attached in OnObjectChanged, if an object was ever wrapped.
        /// </summary>
        ~PlayerTasksReadOnly()
        {
            if (_object != null)
            {
                _object.onTasksUpdated -= OnTasksUpdated;
                _object.onTaskFinished -= OnTaskFinished;
            }
        }
        
        /// <summary>
        /// Attaches forwarders whenever a non-null object is wrapped; a null object leaves nothing
        /// attached.
        /// </summary>
        protected override void OnObjectChanged()
        {
            if (_object != null)
            {
                _object.onTasksUpdated += OnTasksUpdated;
                _object.onTaskFinished += OnTaskFinished;
            }
        }
        
        private void OnTasksUpdated()
        {
            if (onTasksUpdated != null)
            {
                onTasksUpdated();
            }
        }
        
        /// <summary>
        /// Each finished task is wrapped in a new TaskReadOnly before listeners receive it.
        /// </summary>
        private void OnTaskFinished(Task task)
        {
            if (onTaskFinished != null)
            {
                onTaskFinished(new TaskReadOnly(task));
            }
        }
    }
}
