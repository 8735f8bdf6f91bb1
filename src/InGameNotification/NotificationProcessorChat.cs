/*
 * Queues chat notifications behind two guards: at most one queued entry per sender, and a
 * per-sender rate limit of 5 per minute and 2 per 10 seconds. The limiter state lives in
 * _senderTimers, which enqueuing adds to or updates and dequeuing may shrink. A click command
 * opens the room screen on the sender's chat and closes the notification.
 */
using System;
using System.Collections.Generic;
using Mellemex.Utils;
using Kiss.UI;
using Kiss.UI.Room;


namespace Kiss.InGameNotification
{
    using IChatProcesor =
    INotificationProcessorChat<INotificationCommandsInvoker<INotificationModelChat,
            INotificationCommand<INotificationModelChat>>,
        INotificationModelChat, INotificationCommand<INotificationModelChat>>;


    public class
        NotificationProcessorChat : NotificationProcessorBase<INotificationCommandsInvoker<INotificationModelChat,
                INotificationCommand<INotificationModelChat>>, INotificationModelChat, INotificationCommand<INotificationModelChat>>,
            IChatProcesor
    {
        /// <summary>
        /// Minute window: at most 5 accepted notifications per sender while one first-line window
        /// lasts.
        /// </summary>
        private const int firstLineCountLimit = 5;
        private const int firstLineTimeLimit = 1;
        /// <summary>
        /// Ten-second window: at most 2 accepted notifications per sender inside it.
        /// </summary>
        private const int secondLineCountLimit = 2;
        private const int secondLineTimeLimit = 10;

        private readonly List<TimerCountPair> _senderTimers = new List<TimerCountPair>();


        public NotificationProcessorChat(int countMax) : base(countMax, new
            NotificationCommandsInvoker<INotificationModelChat, INotificationCommand<INotificationModelChat>>(
            new NotificationModelChat())
        )
        {
            commandsInvoker.onUpdated += OnUpdated;
        }


        /// <summary>
        /// A sender already waiting in the queue is ignored without touching their rate-limit
        /// state; otherwise the model is queued only when the limiter accepts it.
        /// </summary>
        public override void EnqueNotification(INotificationModelChat model)
        {
            foreach (var notificationModel in _notificationQueue)
            {
                if (notificationModel.sender.userId == model.sender.userId)
                {
                    return;
                }
            }
            if (ChangeIfExistOreAddCountToTimer(model.sender.userId))
            {
                base.EnqueNotification(model);
            }
        }


        /// <summary>
        /// A null from the base means the queue was empty and is passed straight through.
        /// </summary>
        public override INotificationModelChat DequeueNotification()
        {
            base.DequeueNotification();
            return _lastDequeued == null ? _lastDequeued : ChackTimerAndReturnLast();
        }

        /// <summary>
        /// Iterates a copy of the timer list so the matching entry can be removed from the real
        /// list inside the loop. Every path returns _lastDequeued; the entry is removed only when
        /// its stored time minus now exceeds a window length.
        /// </summary>
        private INotificationModelChat ChackTimerAndReturnLast()
        {
            var now = DateTime.UtcNow;
            var pairs = new TimerCountPair[_senderTimers.Count];
            _senderTimers.CopyTo(pairs);

            foreach (var timer in pairs)
            {
                if (timer.senderUserId == _lastDequeued.sender.userId)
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

        private void OnUpdated(INotificationCommand<INotificationModelChat> command,
                               INotificationModelChat model)
        {
            if (command is INotificationCommandChat<INotificationModelChat>)
            {
                OnChatClicked(model);
                Close();
            }
        }


        /// <summary>
        /// Passes the sender's read-only profile to the room screen as the chat to open.
        /// </summary>
        private void OnChatClicked(INotificationModelChat model)
        {
            UIManager.instance.ShowScreen<UI.Room.RoomScreen>((new OpenChatParameter
                                                               {
                                                                   senderProfile = model.sender.readOnly
                                                               }));
        }


        /// <summary>
        /// Trace for one sender: at 0 s a new entry starts with both counts at 1 and is accepted;
        /// at 2 s the counts become 2 and 2 and it is accepted; at 4 s the 10-second count is
        /// already 2, so it is rejected; at 12 s the 10-second window restarts at 1 and the minute
        /// count becomes 3, accepted. Once a minute has passed since the first-line time, both
        /// windows and counts start over.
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

                    // The minute cap is checked before the 10-second window, so a sender at 5
                    // stays blocked even after 10 quiet seconds, until the minute runs out.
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
    }
}
