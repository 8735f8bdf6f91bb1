/*
 * Shows role notifications and turns a click on one into navigation. The constructor builds the
 * command invoker around a fresh NotificationModelRole and listens to its onUpdated event. A role
 * command opens the action leagues screen before the notification closes.
 */
using Kiss.InGameNotification;
using Kiss.UI;
using Kiss.UI.ActionLeague;
using Kiss.Utils;
using Mellemex.Utils;

namespace Kiss.InGameNotification
{
   public class NotificationProcessorRole : NotificationProcessorBase<
      INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>>,
      INotificationModelRole, INotificationCommand<INotificationModelRole>>,
      INotificationProcessorRole<INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>>, INotificationModelRole,
         INotificationCommand<INotificationModelRole>>
   {
      public NotificationProcessorRole(int countMax) : base(countMax, new NotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>>(new NotificationModelRole()))
      {
         commandsInvoker.onUpdated+=OnUpdated;
      }

      private void OnUpdated(INotificationCommand<INotificationModelRole> command, INotificationModelRole model)
      {
         if (command is INotificationCommandRole<INotificationModelRole>)
         {
            OnRoleClicked();
            Close();
         }
      }

      private void OnRoleClicked()
      {
         FunctionalTask task = new FunctionalTask(SingletonMonoBehaviour<UIManager>.instance.ShowScreenAsync<ActionLeaguesScreen>);
         // The task wraps the async screen show. The second argument is true only when
         // ActionLeaguesScreen is not cached yet, and the third is always false.
         SingletonMonoBehaviour<LoadingScreen>.instance.Show(task, !SingletonMonoBehaviour<UIManager>.instance.IsScreenCached<ActionLeaguesScreen>(), false);
      }
   }
}
