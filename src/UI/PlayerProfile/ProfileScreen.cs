/*
 * Drives the player profile screen. It takes either a full profile or a short read-only one whose
 * full profile is fetched from the backend, then fills the view with it and with league data. It
 * wires view and league-controller events to handlers that refresh parts of the view. OnShowing
 * subscribes these handlers and OnHiding removes the same set, so the two must stay in step. The
 * _profile field is the shared state: league stage completions reload it and redraw the view, and
 * a successful photo upload refetches the player's own data.
 */
using Kiss.Basic;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Dialogs;
using Kiss.UI.PlayerProfile.ChangePhoto;
using Kiss.UI.PlayerProfileSettings;
using Kiss.UI.Support;
using Kiss.UI.UserDialogs;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.UI.PlayerProfile {
    [ScreenResource("ProfileScreen", typeof(ProfileScreenView))]
    public class ProfileScreen : IScreenViewModel {
        private ProfileScreenView _view => view as ProfileScreenView;

        public override bool canGoBack => true;

        /// <summary>
        /// Profile shown on the screen, set in OnShowing either directly or through LoadProfile. It
        /// stays null if loading fails or the parameter is of another type, in which case
        /// SetupProfile is skipped.
        /// </summary>
        private Kiss.Player.Profile _profile;

        //Фото разрешается размером 1024 x 1024
        //https://ok.ru/profilehelp?sk=edit_pictures

        const float _allowPhotoSize = 1000f;

        public ProfileScreen() {
        }

        public override IEnumerator OnShowing(ProgressState state, object parameter = null) {
            // A full Profile is used as is and is recorded as a guest visit. A
            // ShortProfileReadOnly carries only the user id, so the full profile is fetched first,
            // reporting on half of the progress.
            if (parameter is Kiss.Player.Profile) {
                _profile = parameter as Kiss.Player.Profile;
                AddGuest(_profile.userId);
                state.Complete();
            } else if (parameter is ShortProfileReadOnly) {
                var baseProfile = parameter as ShortProfileReadOnly;
                yield return state.SafeContinue(LoadProfile(state.SubProgress(0.5f), baseProfile.userId));
                state.Complete();
            }

            // Each subscription from here down is undone in OnHiding. Adding one here needs a
            // matching removal there, or the handler keeps firing after the screen is hidden.
            Kiss.Network.BackendConnection.AddEventsListener<Kiss.Network.Events.RoomUpdateLeaguePoints>(OnTourPointsChanged);
            List<LeagueSubgroup> leagueGroup = null;
            // Either stats level may be null, and then the view gets a null league group.
            if (_game.playerStats != null && _game.playerStats.leaguesStats != null) {
                leagueGroup = _game.playerStats.leaguesStats.leagueGroup;
            }
            if (_profile != null) {
                _view.SetupProfile(_profile.readOnly, _game.gameConfig.contestAction.leagues, leagueGroup);
            }

            // The tutorial controller holds this view only while the screen is shown; OnHiding
            // sets it back to null.
            _game.tutorialRoomController.SetProfileView(_view);
            _view.onActionsMenue += OnActionsMenue;

            _game.actionLeagueController.onActionLeaguePointReceivedOveral += OnActionLeaguePointReceivedOveral;
            _game.actionLeagueController.onActionLeaguePointReceivedEarned += OnActionLeaguePointReceivedEarned;
            _game.actionLeagueController.onTimerChaged += OnActionLeagueControllerTimerChaged;
            _game.actionLeagueController.onActionLeaguePrepareCompleatedReceived += OnActionLeaguePrepareCompleatedReceived;
            _game.actionLeagueController.onActionLeagueMainCompleatedReceived += OnActionLeagueMainCompleatedReceived;
            _game.actionLeagueController.onActionLeagueContestPointsReceived += OnActionLeagueContestPointsReceived;
        }


        protected override IEnumerator OnPostShowing(ProgressState state) {
            // The base post-showing step finishes before messages are set up.
            yield return base.OnPostShowing(state);
            _view.SetupMessages();
        }

        public void OnTourPointsChanged(RoomUpdateLeaguePoints data) {
            // Only points for the shown user are applied; updates for other users are ignored.
            if (_profile.userId == data.userId) {
                _profile.tourPoints.remote = data.tourPoints;
            }
        }
        

        public override IEnumerator OnHiding(ProgressState state) {
            // The gift shop opened from this screen is closed together with it.
            if (KissUI.instance.giftsAndCollectionsShop.isVisible) {
                KissUI.instance.giftsAndCollectionsShop.Hide();
            }
            _game.backendConnection.RemoveListener<RoomUpdateLeaguePoints>(OnTourPointsChanged);
            _game.tutorialRoomController.SetProfileView(null);
            _view.onActionsMenue -= OnActionsMenue;

            _game.actionLeagueController.onActionLeaguePointReceivedOveral -= OnActionLeaguePointReceivedOveral;
            _game.actionLeagueController.onActionLeaguePointReceivedEarned -= OnActionLeaguePointReceivedEarned;
            _game.actionLeagueController.onTimerChaged -= OnActionLeagueControllerTimerChaged;
            _game.actionLeagueController.onActionLeaguePrepareCompleatedReceived -= OnActionLeaguePrepareCompleatedReceived;
            _game.actionLeagueController.onActionLeagueMainCompleatedReceived -= OnActionLeagueMainCompleatedReceived;
            _game.actionLeagueController.onActionLeagueContestPointsReceived -= OnActionLeagueContestPointsReceived;

            yield break;
        }

        //Действия

        public void ShowPreviousScreen() {
            var task = new FunctionalTask(UIManager.instance.ShowPreviousScreen);
            // The second flag is true only when the previous screen is not cached, whereas the
            // settings and albums screens always pass true.
            LoadingScreen.instance.Show(task, !UIManager.instance.IsPreviousScreenCached(1), false);
        }

        public void ShowSettingsScreen() {
            var task = new FunctionalTask(UIManager.instance.ShowScreenAsync<ProfileSettingsScreen>);
            LoadingScreen.instance.Show(task, true, false);
        }

        public void ShowPhotoAlbumsScreen() {
            var task = new FunctionalTask(UIManager.instance.ShowScreenAsync<PhotoAlbumsScreen>);
            LoadingScreen.instance.Show(task, true, false);
        }


        public void ShowGiftsAndCollectionsShop(string placeFrom, Action<ulong, List<GiftPack>> onGiftsSent = null, Action<ulong, List<GiftPack>> onGiftsSendFailed = null) {
            // Opens the shared gift shop for the shown profile with the view's player icon,
            // passing the callbacks through unchanged to report sent or failed gift packs.
            KissUI.instance.ShowGiftAndCollectionsShop(_profile, _view.playerIcon, placeFrom, onGiftsSent: onGiftsSent, onGiftSendFailed: onGiftsSendFailed);
        }

        public void OpenPersonalDialog(ShortProfileReadOnly profile) {
           
            Kiss.Statistic.Send(Kiss.Statistics.LogKeys.personalChatClick, String.Empty,"fromProfile");
            UIManager.instance.ShowScreen<PersonalDialogScreen>(profile);
        }

        public void AddToContacts(ProfileReadOnly profile) {
            Kiss.Statistic.Send(Kiss.Statistics.LogKeys.profileAddContactClick);
            // The read-only profile is wrapped in a new Profile before it is stored as a contact;
            // deletion needs only the user id.
            _game.playerStats.contacts.AddContact(new Kiss.Player.Profile(profile));
        }

        public void DeleteFromContacts(ProfileReadOnly profile) {
            _game.playerStats.contacts.DeleteContact(profile.userId);
        }

        public void OpenComplainForm(ProfileReadOnly userInfo) {
            Kiss.Statistic.Send(Kiss.Statistics.LogKeys.profileComplainClick, String.Empty, "fromProfile");
            UIManager.instance.ShowScreen<ComplainScreen>(userInfo);
        }

        public void SendQuickMessage(string quickMsgId) {
            // Runs QuickMessageTask as a task, with the current profile as recipient.
            FunctionalTaskWith2Parameters<Profile, string> task = new FunctionalTaskWith2Parameters<Profile, string>(QuickMessageTask, _profile, quickMsgId);
            task.Start();
        }

        public void GetPhotoFromGallery() {
            // When access is denied, an explanation dialog is shown and permission is requested,
            // but the picker is still opened right after.
            if (NativeGallery.CheckPermission() == NativeGallery.Permission.Denied) {
                Debug.Log("You must get permission to photo album!");
                KissUI.instance.ShowGalleryPetitionDialog();
                NativeGallery.RequestPermission();
            }
            NativeGallery.GetImageFromGallery((pathCallback) =>
            {
                // A null or empty path means nothing was picked, so nothing is uploaded.
                if (string.IsNullOrEmpty(pathCallback)) {
                    return;
                }

                var texture = NativeGallery.LoadImageAtPath(pathCallback, -1, false);

                // The scaling makes the shorter side 1000 pixels and keeps the aspect ratio. A 600
                // x 900 image has ratio 0.667 and becomes 1000 x 1500. A 1600 x 900 image has
                // ratio 1.78 and becomes 1777 x 1000 after the int cast truncates.
                var ratioTexture = (float)texture.width / texture.height;

                int width, height;


                if (ratioTexture <= 1) {
                    width = 1000;
                    height = (int)(_allowPhotoSize / ratioTexture);
                } else {
                    width = (int)(_allowPhotoSize * ratioTexture);
                    height = 1000;
                }

                // The texture is rescaled in place and then encoded as JPEG bytes for the request.
                TextureScale.Bilinear(texture, width, height);

                var photoData = texture.EncodeToJPG();

                // The upload runs as a coroutine on CoroutinesHost.
                CoroutinesHost.StartCoroutine(SendPhoto(photoData));
            });
        }

        public void LinkSocialAccount() {
           
            Kiss.Statistic.Send(Kiss.Statistics.LogKeys.mdAuthOpen, String.Empty, "profile");
            KissUI.instance.ShowDialogImmediately<LinkSocnetDialog>(null);
        }

        //------------------------------------------------------------------------------------------------
        /// Общие методы отправки фото
        private IEnumerator SendPhoto(byte[] photoData) {
            // The loader covers only the upload request and is hidden before the result is
            // checked, so each exit path leaves it hidden.
            _view.ShowPhotoLoader(true);

            var state = new ProgressWithResultState<PhotoUpdateResponse>();
            yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<PhotoUpdateRequest, PhotoUpdateResponse>(state, new PhotoUpdateRequest { photo = photoData }));
            _view.ShowPhotoLoader(false);
            if (!state.isFailed) {
                // A request that succeeds at the transport level can still carry an error string.
                // "rejected" and "limit" map to their own messages and any other text maps to the
                // generic one. In every such case the method stops without refreshing the profile.
                if (!string.IsNullOrEmpty(state.result.error)) {
                    SettingsErrorType errorType;
                    switch (state.result.error) {
                        case "rejected":
                            errorType = SettingsErrorType.photoReject;
                            break;

                        case "limit":
                            errorType = SettingsErrorType.photoLimit;
                            break;

                        default:
                            errorType = SettingsErrorType.other;
                            break;
                    }
                    _view.ShowErrors(errorType);
                    yield break;

                }
                // A transport failure shows the generic error; only an empty error string counts
                // as success.
                _view.ShowErrors(SettingsErrorType.photoSuccess);
            } else {
                _view.ShowErrors(SettingsErrorType.other);
                yield break;
            }

            // After a successful upload, the player's own data is fetched again and loaded into
            // player stats. The room profile and this view are then refreshed from it. If this
            // request fails, the view keeps the old data.
            var requestParams = new MeGetRequest();
            var requestState = new ProgressWithResultState<JObject>();
            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<MeGetRequest, JObject>(requestState, requestParams));
            if (requestState.isSuccess) {
                _game.playerStats.Load(requestState.result);
                _game.roomState.UpdateUserProfile();
                _view.UpdateProfile(ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>.readOnly.profile);
            }
        }

        private IEnumerator QuickMessageTask(ProgressState state, Profile userProfile, string msgId) {
            yield return state.SafeContinue(_game.messagesController.SendQuickMessage(state, userProfile, msgId, QuickPlaces.profile));
        }

        private IEnumerator LoadProfile(ProgressState state, ulong userId) {
            // The request reports on 90 percent of the given progress. On failure _profile keeps
            // its previous value, which is null on a first show.
            var requestState = state.SubProgressWithResult<Kiss.Player.Profile>(0.9f);
            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<ProfileGetRequest, Kiss.Player.Profile>(requestState, new ProfileGetRequest { userId = userId }));
            if (requestState.isSuccess) {
                _profile = requestState.result;
            }
            // This is completed whether or not the request succeeded, so the sub-progress also
            // finishes on failure.
            requestState.Complete();
        }

        private void AddGuest(ulong userId) {
            // No guest visit is recorded during the tutorial. The request is sent without a
            // progress state and its result is not awaited.
            if(_game.tutorialRoomController.isTutorial) {
                return;
            }
            _game.backendConnection.SendServerRequestAsync<GuestAddRequest, GuestAddResponse>(new GuestAddRequest { id = userId }, null, null);
        }

        private void OnActionLeagueControllerTimerChaged(TimeSpan time) {
            _view.UpdateActionLeagueTimer(time);
        }

        void OnActionLeaguePrepareCompleatedReceived(string contestId) {
            // Both stage-completion events reload the shown profile by user id and redraw the
            // view.
            var task = new FunctionalTaskWithParameter<ulong>(LoadProfileAndUpdateView, _profile.userId);
            task.Start();
        }

        private void OnActionLeagueMainCompleatedReceived(string contestId) {
            var task = new FunctionalTaskWithParameter<ulong>(LoadProfileAndUpdateView, _profile.userId);
            task.Start();
        }

        private void OnActionLeagueContestPointsReceived(ulong contestPoints) {
            _view.UpdateActionLeagueContestPoints(contestPoints);
        }

        private IEnumerator LoadProfileAndUpdateView(ProgressState state, ulong userId) {
            yield return state.SafeContinue(LoadProfile(state.SubProgress(0.5f), userId));
            // If the reload fails, the view is redrawn with the profile held before.
            _view.UpdateProfile(_profile.readOnly);
        }

        /// <summary>
        /// The int argument is not used; the event only triggers a refresh of the overall actions
        /// display.
        /// </summary>
        private void OnActionLeaguePointReceivedOveral(int obj) {
            _view.UpdateOveralActions();
        }

        private void OnActionLeaguePointReceivedEarned(int obj) {
            _view.UpdateActionLeagueInfo();
        }

        private void OnActionsMenue() {
            // The actions menu is opened with the shown profile's user id as receiver.
            UIManager.instance.ShowDialog<ActionsMenueDialog>(new ActionsMenueDialog.ShowParameters {
                resiverPlayerId = _profile.userId
            });
        }
    }
}
