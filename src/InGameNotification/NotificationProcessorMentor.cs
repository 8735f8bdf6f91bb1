/*
 * Queues mentor notifications keyed by the mentor's user id, folding repeated actions from one
 * mentor into a single entry by counting them in actionCount. It applies a per-mentor rate limit
 * of 5 per minute and 2 per 10 seconds. GetSimilarNotificationAsLast folds a queued entry from the
 * shown mentor into the current one. Clicking the action opens the personal dialog screen with
 * that mentor and closes the notification.
 */
using Kiss.Player;
using Mellemex.Utils;
using System;
using System.Collections.Generic;
using Kiss.UI;
using UnityEngine;
using Kiss.UI.UserDialogs;


namespace Kiss.InGameNotification
{
    using MentorProcessor =
    INotificationProcessorMentor<INotificationCommandsInvoker<INotificationModelMentor, INotificationCommand<INotificationModelMentor>>,
        INotificationModelMentor, INotificationCommand<INotificationModelMentor>>;

    public class
        NotificationProcessorMentor : NotificationProcessorBase<INotificationCommandsInvoker<INotificationModelMentor,
                INotificationCommand<INotificationModelMentor>>, INotificationModelMentor, INotificationCommand<INotificationModelMentor>>,
            MentorProcessor
    {
        /// <summary>
        /// Same limits as the chat and gift processors, but each processor keeps its own timers, so
        /// a user's chats do not use up their mentor budget.
        /// </summary>
        private const int firstLineCountLimit = 5;
        private const int firstLineTimeLimit = 1;
        private const int secondLineCountLimit = 2;
        private const int secondLineTimeLimit = 10;

        /// <summary>
        /// One entry per mentor user id; entries are added or updated on enqueue and may be removed
        /// on dequeue.
        /// </summary>
        private readonly List<TimerCountPair> _senderTimers = new List<TimerCountPair>();


        public NotificationProcessorMentor(int countMax) : base(countMax,
                                                                new
                                                                    NotificationCommandsInvoker
                                                                    <INotificationModelMentor, INotificationCommand<INotificationModelMentor>>(
                                                                    new
                                                                        NotificationModelMentor())
                                                               )
        {
            commandsInvoker.onUpdated += OnUpdated;
        }


        public event Action<Profile> onActionClicked;


        /// <summary>
        /// Searches the queue for the first entry from the same mentor as _lastDequeued, adds one
        /// to _lastDequeued.actionCount, removes that entry and returns _lastDequeued, or null when
        /// there is none. The increment is 1 whatever the removed entry's own actionCount was. It
        /// reads _lastDequeued's mentor, so a dequeue must have produced a model first.
        /// </summary>
        public INotificationModelMentor GetSimilarNotificationAsLast()
        {
            for (int i = 0, n = _notificationQueue.Count; i < n; i++)
            {
                if (_notificationQueue[i].mentor.userId == _lastDequeued.mentor.userId)
                {
                    _lastDequeued.actionCount++;
                    _notificationQueue.RemoveAt(i);
                    return ChackTimerAndReturnLast();
                }
            }
            return null;
        }


        /// <summary>
        /// A mentor already in the queue absorbs the new model as one more action and re-raises the
        /// enqueued event, bypassing the limiter. Example: three actions from one mentor before the
        /// first is shown leave one entry whose actionCount has grown by 2. Only a mentor not in
        /// the queue is rate-limited.
        /// </summary>
        public override void EnqueNotification(INotificationModelMentor model)
        {
            foreach (var notificationModel in _notificationQueue)
            {
                if (notificationModel.mentor.userId == model.mentor.userId)
                {
                    notificationModel.actionCount++;
                    RiseOnNotificationEnqued();
                    return;
                }
            }
            if (ChangeIfExistOreAddCountToTimer(model.mentor.userId))
            {
                base.EnqueNotification(model);
            }
        }

        /// <summary>
        /// A null from the base means the queue was empty.
        /// </summary>
        public override INotificationModelMentor DequeueNotification()
        {
            base.DequeueNotification();
            return _lastDequeued == null ? _lastDequeued : ChackTimerAndReturnLast();
        }

        /// <summary>
        /// Walks a copy of the timer list so an entry can be removed mid-loop. It always returns
        /// _lastDequeued and removes the mentor's entry only when the stored time minus now exceeds
        /// a window length.
        /// </summary>
        private INotificationModelMentor ChackTimerAndReturnLast()
        {
            var now = DateTime.UtcNow;
            var pairs = new TimerCountPair[_senderTimers.Count];
            _senderTimers.CopyTo(pairs);

            foreach (var timer in pairs)
            {
                if (timer.senderUserId == _lastDequeued.mentor.userId)
                {
                    if ((timer.firstLineTime - now).TotalMinutes > firstLineTimeLimit || (timer.secondLineTime - now).TotalSeconds > secondLineTimeLimit)
                    {
                        _senderTimers.Remove(timer);
                        return _lastDequeued;
                    }
                }
            }

            return _lastDequeued;
        }

        /// <summary>
        /// Trace of the minute cap: enqueues at 0, 15, 30 and 45 s each land after a passed
        /// 10-second window, so the minute count climbs to 4. At 50 s it becomes 5 with a 10-second
        /// count of 2. At 55 s the count of 5 rejects, and at 61 s the minute has passed, so
        /// everything resets to 1 and it is accepted.
        /// </summary>
        private bool ChangeIfExistOreAddCountToTimer(ulong senderUserId)
        {
            var tn = _senderTimers.Count;
            var now = DateTime.UtcNow;

            for (int i = 0; i < tn; i++)
            {
                var t = _senderTimers[i];
                if (t.senderUserId == senderUserId)
                {
                    if ((now - t.firstLineTime).TotalMinutes >= firstLineTimeLimit)
                    {
                        t.firstLineTime = t.secondLineTime = now;
                        t.firstLineCount = t.secondLineCount = 1;
                        _senderTimers[i] = t;
                        return true;
                    }

                    if (t.firstLineCount >= firstLineCountLimit)
                    {
                        return false;
                    }

                    if ((now - t.secondLineTime).TotalSeconds >= secondLineTimeLimit)
                    {
                        t.secondLineTime = now;
                        t.secondLineCount = 1;
                        t.firstLineCount++;
                        _senderTimers[i] = t;
                        return true;
                    }

                    if (t.secondLineCount >= secondLineCountLimit)
                    {
                        return false;
                    }

                    t.firstLineCount++;
                    t.secondLineCount++;
                    _senderTimers[i] = t;
                    return true;
                }
            }

            _senderTimers.Add(new TimerCountPair
                              {
                                  senderUserId = senderUserId,
                                  firstLineTime = now,
                                  firstLineCount = 1,
                                  secondLineTime = now,
                                  secondLineCount = 1
                              });

            return true;
        }

        private void OnUpdated(INotificationCommand<INotificationModelMentor> command,
                               INotificationModelMentor model)
        {
            if (command is INotificationCommandAction<INotificationModelMentor>)
            {
                OnMentorClicked(model);
                Close();
            }
        }


        private void OnMentorClicked(INotificationModelMentor model)
        {
            // Opens the dialog with the mentor's read-only profile.
            UIManager.instance.ShowScreen<PersonalDialogScreen>(model.mentor.readOnly);
        }
    }
}
