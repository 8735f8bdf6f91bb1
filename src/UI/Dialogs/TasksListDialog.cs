/*
 * Model side of the tasks list dialog: the view calls these methods when a task widget's button is
 * pressed, and they forward to the player's task stats, the statistics log, the web view or the UI
 * manager. OnShow first runs the base show, then sets the view up and anchors it either to a
 * Canvas passed as the parameter or to the dialog itself.
 */
using Kiss.Config;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
    [DialogResource("TasksListDialog", typeof(TasksListDialogView))]
    public class TasksListDialog : ADialogWithStatistics<TasksListDialogView>
    {
        /// <summary>
        /// Passed as the third argument of the league help statistic, so the click is logged with
        /// this place.
        /// </summary>
        private string fromTasksPlace = "fromTasks";

        public TasksListDialog()
        {
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            _view.Initialize();
            // A Canvas parameter makes the list position itself around that canvas; any other
            // value, including null, centres it on the dialog's own rect.
            if (parameter is Canvas)
            {
                _view.SetReferenceCanvas(parameter as Canvas);

            }
            else
            {
                _view.SetReferenceSelf();
            }
            state.Complete();
        }

        public void ShowPreviousScreen()
        {
            FunctionalTask previousStateTask = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
            LoadingScreen.instance.Show(previousStateTask);
        }

        public void SkipTask(TaskReadOnly task)
        {
            _game.playerStats.tasks.SkipTask(task.taskId);
        }

        public void TakeReward(TaskReadOnly task)
        {
            _game.playerStats.tasks.FinishTask(task.taskId);
        }

        public void OpenLeagueRulesScreen()
        {
            // Logged before the profile check, so the click counts even when no web view opens.
            Statistic.Send(LogKeys.leagueHelpClick, string.Empty, fromTasksPlace);
            if (Stats.PlayerStats.readOnly.profile != null)
            {
                // The {userId} placeholder of the configured template is filled with the profile's
                // user id.
                KissUI.instance.ShowWebView(GameConfig.instance.leagueHelpRulesTemplate.Replace("{userId}", Stats.PlayerStats.readOnly.profile.userId.ToString()));
            }
        }

        public void OpenMyLeagueScreen()
        {
            FunctionalTask myLeagueScreenTask = new FunctionalTask(UIManager.instance.ShowScreenAsync<LeaguesScreen>);
            LoadingScreen.instance.Show(myLeagueScreenTask);
        }

        public void OpenHelpDialog(Subtask subtask)
        {
            UIManager.instance.ShowDialog<SubtaskGiftsDialog>(subtask);
        }
    }
}
