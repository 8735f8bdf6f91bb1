/*
 * Runs the kiss prompt in an offline room. OnShow passes the other player's profile and timeout
 * from an OfflineRoomKissReceived to the view. It also subscribes to the room controller's answer
 * event, which is forwarded to the view until OnHide unsubscribes. The player's own answer goes to
 * the controller with the other user's id. The avatars open a profile screen behind a loading
 * screen.
 */
using System.Collections;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Room;
using Kiss.Statistics;
using Kiss.UI.PlayerProfile;
using Mellemex.Utils;

namespace Kiss.UI.Dialogs
{
    [DialogResource("OfflineKissDlg", typeof(OfflineKissDialogView))]
    public class OfflineKissDialog : ADialogWithStatistics<OfflineKissDialogView>
    {
        public OfflineKissDialog() { }

        public override bool blurBackground
        {
            get { return false; }
        }

        public override IEnumerator OnShow(ProgressState state, object parameter = null)
        {
            yield return base.OnShow(state, parameter);

            // Subscribed on every showing and removed in OnHide, so showing and hiding must pair
            // up.
            OfflineRoomController.instance.onKissAnswered += OnKissAnswered;
            OfflineRoomKissReceived data = parameter as OfflineRoomKissReceived;
            if (data != null)
            {
                _view.Initialize(data.profile, data.timeout);
            }
        }

        public void OpenUserProfile(Profile profile)
        {
            // The statistic is sent even when the profile is null and no screen opens.
            Statistic.Send(LogKeys.profileOpen, string.Empty, "fromOfflinerKissDialog");
            if(profile != null)
            {
                var task = new FunctionalTaskWithParameter<object>(
                    UIManager.instance.ShowScreenAsync<ProfileScreen>, 
                    profile
                );
                LoadingScreen.instance.Show(task, true, false);
            }
        }

        public void GoToMyProfile()
        {
            OpenUserProfile(_game.playerStats.profile);
        }

        public override void OnHide()
        {
            OfflineRoomController.instance.onKissAnswered -= OnKissAnswered;
            base.OnHide();
        }

        public void AnswerMePlayer(PlayerAnswer answer, Profile profile)
        {
            // A null profile sends user id 0.
            ulong id = 0;
            if (profile != null)
            {
                id = profile.userId;
            }
            OfflineRoomController.instance.AnswerMePlayer(answer, id);
        }

        void OnKissAnswered(PlayerAnswer answer)
        {
            _view.OnUserAnswer(answer);
        }
    }
}
