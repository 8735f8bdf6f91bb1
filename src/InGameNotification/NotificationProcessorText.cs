/*
 * Throttles plain text notifications: a new one is accepted only when more than eight seconds have
 * passed since the last accepted one. Closing a notification clears that mark, so the next text is
 * accepted at once.
 */
using System;
using Kiss.Utils;

namespace Kiss.InGameNotification
{
   public class NotificationProcessorText : NotificationProcessorBase<
      INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>>,
      INotificationModelText,
      INotificationCommand<INotificationModelText>>,
      INotificationProcessorText<
      INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>>, INotificationModelText,
      INotificationCommand<INotificationModelText>>
   {
      private DateTime _lastNotificationShowTime;
      private const int dontShowTime = 8;
      public NotificationProcessorText(int countMax) : base(countMax, new NotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>>(new NotificationModelText()))
      {
         onNotificationClosed+=OnOnNotificationClosed;
      }

      private void OnOnNotificationClosed()
      {
         _lastNotificationShowTime = default(DateTime);
      }

      public override void EnqueNotification(INotificationModelText model)
      {
         DateTime currentDateTime = DateTime.UtcNow;
         // default(DateTime) plus 8 s is always in the past, so the first text passes. Example:
         // last accepted at t=100 s and new at t=105 s gives 108 < 105, which fails, so the text
         // is dropped without any event.
         if (_lastNotificationShowTime.AddSeconds(dontShowTime) < currentDateTime)
         {
            base.EnqueNotification(model);
            _lastNotificationShowTime = currentDateTime;
         }
      }
   }
}
