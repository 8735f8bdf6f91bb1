/*
 * Reward notifications use the shared queue behaviour unchanged; the processor only supplies a
 * command invoker built around a fresh NotificationModelReward.
 */
using Kiss.InGameNotification;
using Kiss.UI.ActionLeague;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.InGameNotification
{
   public class NotificationProcessorReward : NotificationProcessorBase<
      INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>>,
      INotificationModelReward,
      INotificationCommand<INotificationModelReward>>,
      INotificationProcessorReward<
      INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>>, INotificationModelReward,
      INotificationCommand<INotificationModelReward>>
   {
      /// <summary>
      /// countMax is passed straight to the base processor, and no click handling is attached here.
      /// </summary>
      public NotificationProcessorReward(int countMax) : base(countMax, new NotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>>(new NotificationModelReward()))
      {
      }
   }
}
