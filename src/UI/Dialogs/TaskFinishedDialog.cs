/*
 * Shows the finished-task dialog and finishes the task. OnShow waits for the base show, passes a
 * TaskReadOnly parameter to the view, and then completes the state whatever the parameter was.
 * FinishTask hands the task id to the player's task list.
 */
using Kiss.Player;
using Mellemex.Utils;
using System.Collections;
using UnityEngine;
using Kiss.Config;

namespace Kiss.UI.Dialogs {
    [DialogResource("TaskFinishedDialog", typeof(TaskFinishedDialogView))]
    public class TaskFinishedDialog : ADialogWithStatistics<TaskFinishedDialogView> {
        public override IEnumerator OnShow(ProgressState state, object parameter = null) {
            yield return state.SafeContinue(base.OnShow(state, parameter));

            if (parameter is TaskReadOnly) {
                var task = parameter as TaskReadOnly;
                _view.SetTask(task);
            }
            state.Complete();
        }

        public void FinishTask(uint taskId) {
            _game.playerStats.tasks.FinishTask(taskId);
        }
    }
}
