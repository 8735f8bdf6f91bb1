/*
 * Queues gift notifications per sender and gift id, folding repeats into one entry by summing gift
 * counts, and applies the same per-sender limit as chat: 5 per minute and 2 per 10 seconds.
 * GetSimilarNotificationAsLast lets a caller fold a matching queued gift into the one currently
 * shown. A click command dispatches onGiftClicked with the sender and the model's gift receiver
 * transform, then closes the notification.
 */
using Kiss.Player;
using Kiss.Utils;
using Mellemex.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using Kiss.UI;
using Kiss.UI.Room;


namespace Kiss.InGameNotification
{
    using GiftProcessor =
    INotificationProcessorGift<INotificationCommandsInvoker<INotificationModelGift,
            INotificationCommand<INotificationModelGift>>,
        INotificationModelGift, INotificationCommand<INotificationModelGift>>;


    public class
        NotificationProcessorGift :
        NotificationProcessorBase<INotificationCommandsInvoker<INotificationModelGift,
                INotificationCommand<INotificationModelGift>>, INotificationModelGift, INotificationCommand<INotificationModelGift>
            >,
        GiftProcessor
    {
        private const int firstLineCountLimit = 5;
        private const int firstLineTimeLimit = 1;
        private const int secondLineCountLimit = 2;
        private const int secondLineTimeLimit = 10;

        private readonly List<TimerCountPair> _senderTimers = new List<TimerCountPair>();


        public NotificationProcessorGift(int countMax) : base(countMax, new
            NotificationCommandsInvoker<INotificationModelGift, INotificationCommand<INotificationModelGift>>(new
            NotificationModelGift())
        )
        {
            commandsInvoker.onUpdated += OnUpdated;
        }


        public event Action<Profile, RectTransform> onGiftClicked;


        /// <summary>
        /// Finds the first queued gift with the same sender and gift id as _lastDequeued, adds its
        /// count into _lastDequeued, removes it and returns _lastDequeued; returns null when none
        /// matches. Each call merges one entry, for example a shown count of 2 plus a queued 3
        /// gives 5. It reads the sender of _lastDequeued, so a dequeue must have produced a model
        /// first.
        /// </summary>
        public INotificationModelGift GetSimilarNotificationAsLast()
        {
            for (int i = 0, n = _notificationQueue.Count; i < n; i++)
            {
                if (_notificationQueue[i].sender.userId == _lastDequeued.sender.userId &&
                    _notificationQueue[i].giftId == _lastDequeued.giftId)
                {
                    _lastDequeued.giftCount += _notificationQueue[i].giftCount;
                    // Returns right after RemoveAt, so the shrunken list is never indexed with the
                    // cached n.
                    _notificationQueue.RemoveAt(i);
                    return ChackTimerAndReturnLast();
                }
            }
            return null;
        }

        /// <summary>
        /// A queued entry with the same sender and gift id absorbs the new count and re-raises the
        /// enqueued event without any rate-limit check, so only a new sender and gift pair goes
        /// through the limiter. Example: a queued gift of 1 plus 2 more of the same gift from the
        /// same sender leaves one entry of 3.
        /// </summary>
        public override void EnqueNotification(INotificationModelGift model)
        {
            foreach (var notificationModel in _notificationQueue)
            {
                if (notificationModel.sender.userId == model.sender.userId &&
                    notificationModel.giftId == model.giftId)
                {
                    notificationModel.giftCount += model.giftCount;
                    RiseOnNotificationEnqued();
                    return;
                }
            }
            if (ChangeIfExistOreAddCountToTimer(model.sender.userId))
            {
                base.EnqueNotification(model);
            }
        }


        /// <summary>
        /// A null from the base means the queue was empty.
        /// </summary>
        public override INotificationModelGift DequeueNotification()
        {
            base.DequeueNotification();
            return _lastDequeued == null ? _lastDequeued : ChackTimerAndReturnLast();
        }

        /// <summary>
        /// Walks a copy of the timer list so an entry can be removed mid-loop. It always returns
        /// _lastDequeued and removes the sender's entry only when the stored time minus now exceeds
        /// a window length.
        /// </summary>
        private INotificationModelGift ChackTimerAndReturnLast()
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

        /// <summary>
        /// Checks the minute window first: a minute or more after firstLineTime, both windows reset
        /// to now with counts of 1. Otherwise a minute count of 5 rejects; a passed 10-second
        /// window restarts at 1 while the minute count grows; a 10-second count of 2 rejects;
        /// anything else raises both counts. An unseen sender gets a new entry and is accepted.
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

        private void OnUpdated(INotificationCommand<INotificationModelGift> command,
                               INotificationModelGift model)
        {
            if (command is INotificationCommandGift<INotificationModelGift>)
            {
                // The receiver transform is taken from the model, not from this processor.
                onGiftClicked.Dispatch(model.sender, model.giftReceiver);

                Close();
            }
        }
    }
}
