/*
 * Tracks one daily task's progress and reward. The constructor sets the status at once and
 * subscribes UpdateTaskData to DailyTaskProgress events; Unsubscribe removes that listener. A
 * progress event for this task id updates completedStages and reruns UpdateTaskStatus, which picks
 * inProgress, tasksCompleted or rewardCollected and raises dataUpdated. CollectReward starts a
 * FunctionalTask that sends the reward request. On success it marks the reward collected, credits
 * the prize to PlayerStats and refreshes the status.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;

using Kiss.Network;
using Kiss.Utils;
using Kiss.Network.Events;
using Kiss.Stats;
using Kiss.Config;
using Mellemex.Utils;

namespace Kiss.Basic
{
    public class DailyTask
    {
        /// <summary>
        /// Raised at the end of each status recalculation. The constructor's recalculation runs
        /// before any handler can be attached.
        /// </summary>
        public Action dataUpdated;

        private DailyTaskData _dailyTaskData;
        private BackendConnection _backendConnection;
        private PlayerStats _playerstats;
        /// <summary>
        /// Called when the task is found complete with its reward not yet collected; may be null.
        /// </summary>
        private Action _showDialog;
                
        public DailyTask(DailyTaskData taskData, BackendConnection backendConnection, PlayerStats playerstats, Action showDialog)
        {
            _dailyTaskData = taskData;
            _backendConnection = backendConnection;
            _playerstats = playerstats;
            _showDialog = showDialog;

            // The status is derived before listening, so it matches the stage counts from the
            // start.
            UpdateTaskStatus();
            BackendConnection.AddEventsListener<DailyTaskProgress>(UpdateTaskData);
        }

        public DailyTaskData dailyTaskData
        {
            get
            {
                return _dailyTaskData;
            }
        }
        
        public void Unsubscribe()
        {
            _backendConnection.RemoveListener<DailyTaskProgress>(UpdateTaskData);
        }

        public void CollectReward()
        {
            var task = new FunctionalTask(RequestServerDailyTaskReward);
            task.Start();
        }
        
        private void UpdateTaskData(DailyTaskProgress data)
        {
            // Each instance listens to all DailyTaskProgress events, so events for other task ids
            // are skipped.
            if(data.taskId != _dailyTaskData.taskId)
            {
                return;
            }
            
            _dailyTaskData.completedStages = data.completedStages;
            UpdateTaskStatus();
        }
        
        private void UpdateTaskStatus()
        {
            // Example: 3 of 3 stages with the reward not yet taken gives tasksCompleted and shows
            // the dialog, while 2 of 3 gives inProgress whatever rewardCollected says.
            if(_dailyTaskData.completedStages >= _dailyTaskData.totalStages)
            {
                if(_dailyTaskData.rewardCollected)
                {
                    _dailyTaskData.dailyTaskStatus = DailyTaskStatus.rewardCollected;
                }
                else
                {
                    _dailyTaskData.dailyTaskStatus = DailyTaskStatus.tasksCompleted;
                    // Fires on every recalculation in this state, including the constructor's, not
                    // only on the first change into it.
                    if (_showDialog != null)
                    {
                        _showDialog();
                    }
                }
            }
            else
            {
                _dailyTaskData.dailyTaskStatus = DailyTaskStatus.inProgress;
            }

            if (dataUpdated != null)
            {
                dataUpdated();
            }
        }
        
        private IEnumerator RequestServerDailyTaskReward(ProgressState state)
        {
            var parameters = new DailyTaskRewardRequest
            {
                id = _dailyTaskData.taskId
            };

            // Child state with weight 1f that receives the server result, which is checked below.
            ProgressWithResultState<DailyTaskRewardRequest> requestState = state.SubProgressWithResult<DailyTaskRewardRequest>(1f);
            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<DailyTaskRewardRequest, DailyTaskRewardRequest>(requestState, parameters));

            // The outer state completes whether or not the request failed.
            state.Complete();

            // On failure nothing changes locally: rewardCollected stays false and no prize is
            // added.
            if (requestState.isFailed)
            {
                Debug.Log("DailyReward receiving prize error! TASK ID = " + _dailyTaskData.taskId);
                yield break;
            }
            
            // Setting this before UpdateTaskStatus moves the status to rewardCollected, so the
            // dialog is not shown again.
            _dailyTaskData.rewardCollected = true;
            _playerstats.AddPrizesBasic(_dailyTaskData.prize);
                        
            UpdateTaskStatus();
        }
    }
}
