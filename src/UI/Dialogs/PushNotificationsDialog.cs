/*
 * Asks the player to allow push notifications, with a queue weight of 20. On yes, the model logs
 * the tutorial step when the room is in the tutorial, marks the request popup as shown in
 * PlayerPrefs, starts the iOS popup cooldown and initializes push, and the view then hides the
 * dialog. OnHide logs the tutorial close step before the base hide logic runs.
 */
using Kiss.Room;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Dialogs
{
    [DialogResource("PushNotificationsDlg", typeof(PushNotificationsDialogView))]
    public class PushNotificationsDialog : ADialogWithStatistics<PushNotificationsDialogView>
    {
        public override int queueWeight {
            get { return 20; }
        }

        public void YesSelect()
        {
            if(ReadOnlySingletonMonoBehaviour<RoomState, RoomStateReadOnly>.readOnly.isTutorial) Statistic.SendTutorial("step_71_allow_button_clicked");
            // Only the yes path sets this flag; this dialog leaves it untouched when it is closed
            // another way.
            PlayerPrefs.SetInt(PlayerPrefsKeys.pushRequestPopupShown, 1);
            SingletonMonoBehaviour<PushNotifications>.instance.iOSPopupsCooldownStart();
            SingletonMonoBehaviour<PushNotifications>.instance.InitializePush(false);
        }

        public override void OnHide()
        {
            if(ReadOnlySingletonMonoBehaviour<RoomState, RoomStateReadOnly>.readOnly.isTutorial) Statistic.SendTutorial("step_71_close_button_clicked");
            base.OnHide();
        }
    }

    public class PushNotificationsDialogView : AnimatedAppearDialogView<PushNotificationsDialog>
    {
        public void OnYesPressed()
        {
            _model.YesSelect();
            Hide();
        }
    }
}
