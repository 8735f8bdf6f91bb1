/*
 * Filters private-message notifications before they join the queue. A new message from a sender
 * who already has one waiting overwrites that waiting text. Otherwise a per-sender limit over two
 * time windows, kept in _senderTimers, decides whether the message is queued.
 * GetSimilarNotificationAsLast lets the shower swap the shown message for the same sender's next
 * one, and a click on a shown message opens that sender's personal dialog.
 */
using System;
using System.Collections.Generic;
using Kiss.InGameNotification;
using Kiss.Player;
using Kiss.UI;
using Kiss.UI.UserDialogs;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.InGameNotification
{
   public class NotificationProcessorMessage : NotificationProcessorBase<INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>>,
      INotificationModelMessage,
      INotificationCommand<INotificationModelMessage>>,
      INotificationProcessorMessage<INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>>, INotificationModelMessage,
         INotificationCommand<INotificationModelMessage>>
   {
      /// <summary>
      /// A message must pass both windows: at most 5 in the minute since firstLineTime, and at most
      /// 2 in the 10 seconds since secondLineTime.
      /// </summary>
      private const int firstLineCountLimit = 5;
      private const int firstLineTimeLimit = 1;
      private const int secondLineCountLimit = 2;
      private const int secondLineTimeLimit = 10;

      private readonly List<TimerCountPair> _senderTimers=new List<TimerCountPair>();

      public NotificationProcessorMessage(int countMax) : base(countMax, new NotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>>(new NotificationModelMessage()))
      {
         commandsInvoker.onUpdated += OnUpdated;
      }

      /// <summary>
      /// Overwriting the waiting entry still raises the enqueued event. Such a message neither
      /// passes through the rate limit nor counts toward it.
      /// </summary>
      public override void EnqueNotification(INotificationModelMessage model)
      {
         foreach (INotificationModelMessage unshowedModel in _notificationQueue)
         {
            if (unshowedModel.sender.userId == model.sender.userId)
            {
               unshowedModel.message = model.message;
               RiseOnNotificationEnqued();
               return;
            }
         }

         // Rejected messages are dropped without raising any event.
         if (ChangeIfExistOreAddCountToTimer(model.sender.userId))
            base.EnqueNotification(model);
      }

      public override INotificationModelMessage DequeueNotification()
      {
         // The result comes from _lastDequeued, not from the base return value.
         base.DequeueNotification();
         if (_lastDequeued == null)
            return _lastDequeued;

         return ChackTimerAndReturnLast();
      }

      /// <summary>
      /// Pulls the first queued message from the same sender as _lastDequeued, makes it the new
      /// _lastDequeued and removes it from the queue; returns null when none matches. _lastDequeued
      /// must be set whenever the queue is non-empty.
      /// </summary>
      public INotificationModelMessage GetSimilarNotificationAsLast()
      {
         for (int i = _notificationQueue.Count, j = 0; j < i; j++)
         {
            if (_notificationQueue[j].sender.userId == _lastDequeued.sender.userId)
            {
               _lastDequeued = _notificationQueue[j];
               _notificationQueue.RemoveAt(j);
               return ChackTimerAndReturnLast();
            }
         }
         return null;
      }

      /// <summary>
      /// Removes the last sender's timer entry when the time condition below holds, so that
      /// sender's counts start over on the next message. Returns _lastDequeued either way.
      /// </summary>
      private INotificationModelMessage ChackTimerAndReturnLast()
      {
         DateTime currentDateTime = DateTime.UtcNow;
         TimerCountPair[] tempArray =new TimerCountPair[_senderTimers.Count];
         _senderTimers.CopyTo(tempArray);
         foreach (TimerCountPair timer in tempArray)
         {
            if (timer.senderUserId == _lastDequeued.sender.userId)
            {
               if ((timer.firstLineTime - currentDateTime).TotalMinutes > 1 ||
                   (timer.secondLineTime - currentDateTime).TotalSeconds > 10)
               {
                  _senderTimers.Remove(timer);
                  return _lastDequeued;
               }
            }
         }
         return _lastDequeued;
      }

      /// <summary>
      /// Only message commands count as a click: the personal dialog opens, then the notification
      /// closes.
      /// </summary>
      private void OnUpdated(INotificationCommand<INotificationModelMessage> command, INotificationModelMessage model)
      {
         if (command is INotificationCommandMessage<INotificationModelMessage>)
         {
            OnMessageClicked(model);
            Close();
         }
      }

      private void OnMessageClicked(INotificationModelMessage model)
      {
         SingletonMonoBehaviour<UIManager>.instance.ShowScreen<PersonalDialogScreen>(model.sender.readOnly);
      }

      /// <summary>
      /// Example for one sender: the first message adds an entry with both counts at 1, and one at
      /// 3 s raises both counts to 2. One at 5 s is rejected because the ten-second count is 2. One
      /// at 12 s opens a new ten-second window (count 1, minute count 3). Once the minute count
      /// reaches 5, all messages are rejected until a minute has passed.
      /// </summary>
      private bool ChangeIfExistOreAddCountToTimer(ulong senderUserId)
      {
         int i = _senderTimers.Count;
         DateTime currentDateTime = DateTime.UtcNow;
         for (int j = 0; j < i; j++)
         {
            var countTimer = _senderTimers[j];
            if (countTimer.senderUserId == senderUserId)
            {
               if ((currentDateTime - countTimer.firstLineTime).TotalMinutes < firstLineTimeLimit)
               {
                  if (countTimer.firstLineCount < firstLineCountLimit)
                  {
                     if ((currentDateTime - countTimer.secondLineTime).TotalSeconds < secondLineTimeLimit)
                     {
                        if (countTimer.secondLineCount < secondLineCountLimit)
                        {
                           countTimer.firstLineCount++;
                           countTimer.secondLineCount++;
                           // Writing countTimer back at j keeps the list updated whether
                           // TimerCountPair is a struct or a class.
                           _senderTimers[j] = countTimer;
                           return true;
                        }
                        return false;
                     }
                     countTimer.secondLineTime = currentDateTime;
                     countTimer.secondLineCount = 1;
                     countTimer.firstLineCount++;
                     _senderTimers[j] = countTimer;
                     return true;
                  }
                  else
                     return false;
               }
               else
               {
                  // After a full minute, both windows restart now with this message counted once.
                  countTimer.firstLineTime = countTimer.secondLineTime = currentDateTime;
                  countTimer.firstLineCount = countTimer.secondLineCount = 1;
                  _senderTimers[j] = countTimer;

                  return true;
               }
            }
         }

               _senderTimers.Add(new TimerCountPair
                  {senderUserId = senderUserId, firstLineTime = currentDateTime, firstLineCount = 1, secondLineTime = currentDateTime, secondLineCount = 1});
         return true;
      }
   }
}
