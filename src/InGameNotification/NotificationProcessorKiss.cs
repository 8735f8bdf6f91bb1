/*
 * Queues kiss notifications and runs a one-second countdown for the one being shown. Each dequeue
 * stops the previous countdown and starts a coroutine that sends timer commands through the
 * invoker and finally a hide command. A hide command from any source stops a running countdown,
 * and clicking the kiss dispatches onKissClicked with Yes.
 */
using Kiss.Player;
using Kiss.Room;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections;
using UnityEngine;


namespace Kiss.InGameNotification
{
    using KissProcessor =
    INotificationProcessorKiss<INotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>>,
        INotificationModelKiss, INotificationCommand<INotificationModelKiss>>;


    public class
        NotificationProcessorKiss :
        NotificationProcessorBase<INotificationCommandsInvoker<INotificationModelKiss,
                INotificationCommand<INotificationModelKiss>>, INotificationModelKiss, INotificationCommand<INotificationModelKiss>>,
            KissProcessor
    {
        private FunctionalTaskWithParameter<float> _timerTask;


        public NotificationProcessorKiss(int countMax) : base(countMax, new
            NotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>>(new
            NotificationModelKiss())
        )
        {
            commandsInvoker.onUpdated += OnUpdated;
        }


        public event Action<PlayerAnswer> onKissClicked;


        /// <summary>
        /// The running timer is broken before the next model is taken, so the previous countdown
        /// does not overlap the new one; a new countdown starts only when a model was actually
        /// dequeued.
        /// </summary>
        public override INotificationModelKiss DequeueNotification()
        {
            if (_timerTask != null && _timerTask.state == AsyncTask.State.Processing)
                _timerTask.Break();

            base.DequeueNotification();

            if (_lastDequeued != null)
            {
                _timerTask = new FunctionalTaskWithParameter<float>(Timer, _lastDequeued.showingDelay);
                _timerTask.Start();
            }
            return _lastDequeued;
        }


        /// <summary>
        /// The base delay applies only when the partner's answer is Yes; any other answer, or no
        /// model, gives 0.
        /// </summary>
        public override float GetBeforeShowingDelay()
        {
            var delay = base.GetBeforeShowingDelay();
            return _lastDequeued != null && _lastDequeued.partnerKissAnswer == PlayerAnswer.Yes ? delay : 0f;
        }


        private void OnUpdated(INotificationCommand<INotificationModelKiss> command,
                               INotificationModelKiss model)
        {
            if (command is INotificationCommandKiss<INotificationModelKiss>)
                onKissClicked.Dispatch(PlayerAnswer.Yes);
            else if (command is INotificationCommandKissHide<INotificationModelKiss> && _timerTask != null
                && _timerTask.state == AsyncTask.State.Processing)
            {
                _timerTask.Break();
                _timerTask = null;
            }
        }


        /// <summary>
        /// Sends the starting value, then one decremented value per second until it is no longer
        /// above zero, then hides. With finishTime 3 it sends 3, 2, 1, 0 and a hide; with 2.5 it
        /// sends 2.5, 1.5, 0.5, -0.5. A value of 0 or less sends only that value and hides at once.
        /// </summary>
        private IEnumerator Timer(ProgressState state, float finishTime)
        {
            var time = finishTime;
            commandsInvoker.Execute(new NotificationCommandTimer(time));

            while (time > 0f)
            {
                yield return new WaitForSeconds(1f);
                time--;
                commandsInvoker.Execute(new NotificationCommandTimer(time));
            }

            commandsInvoker.Execute(new NotificationCommandKissHide());
        }
    }
}
