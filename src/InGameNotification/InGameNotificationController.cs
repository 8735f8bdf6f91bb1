/*
 * Turns backend events into in-game notifications and plays the flying album-sticker animation.
 * The constructor builds the notification creator and bridge from the shared settings, stores a
 * new shower back into those settings, and subscribes four backend listeners that Dispose removes
 * again. Gift events load the sender's profile in a task before creating one notification per
 * gift, while message and mentor events create a notification directly after filtering. Sticker
 * events are throttled per sticker id and passed to a coroutine that waits out pauses, shows a
 * first-time notification, animates the icon, restarts a delayed flush and sends a statistics
 * event with the sticker's grid position.
 */
using Kiss.Albums;
using Kiss.Basic;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Player;
using Kiss.Statistics;
using Kiss.UI;
using Kiss.UI.Effects;
using Kiss.UI.UserDialogs;
using Mellemex.EventLog.Utils;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.InGameNotification
{
    public class InGameNotificationController : IInGameNotificationController, IDisposable
    {
        /// <summary>
        /// Polled every 0.1 s by the sticker coroutine; while it is true, pending sticker
        /// animations wait instead of being dropped.
        /// </summary>
        public bool stickersAnimationsPaused = false;

        private readonly IInGameNotificationSetting _settings;

        private Coroutine _delayedFlushCoroutine;

        private FunctionalTaskWithParameter<GiftsReceived> _getProfileTask;

        /// <summary>
        /// Sticker ids whose next event skips the notification and animation once; the entry is
        /// removed when used, so adding an id twice skips two events.
        /// </summary>
        private List<int> _preventedAlbumsStickersAnimations = new List<int>();

        /// <summary>
        /// Time each sticker id was last accepted, used to drop repeats of the same id within
        /// stickerPoolTime seconds.
        /// </summary>
        private Dictionary<int, DateTime> stickersReceivedTime = new Dictionary<int, DateTime>();
        
        /// <summary>
        /// Animator name passed to FlyingPrizesAnimator.Animate, together with _curveType and, as
        /// the last argument, _stickersDelay.
        /// </summary>
        private const string _targetAnimatorName = "albumsSticker";

        private const string _curveType = "bigAppear";

        private const float _stickersDelay = 0.75f;
        /// <summary>
        /// Length in seconds of the per-sticker throttle window in OnAlbumsStickerReceived.
        /// </summary>
        private const float stickerPoolTime = 5;

        /// <summary>
        /// NotificationBridge subscribes to the kiss and gift processors in its own constructor, so
        /// the settings must already hold those processors.
        /// </summary>
        public InGameNotificationController(IInGameNotificationSetting settings)
        {
            _settings = settings;

            notificationCreator = new NotificationCreator(settings);

            notificationBridge = new NotificationBridge(settings);

            // The shower is stored in the shared settings rather than in a field, so
            // NotificationBridge.ResetTextProcessor and other holders of the settings reach the
            // same instance.
            _settings.notificationsShower = new NotificationsShower(settings);

            // Each listener added here has a matching RemoveListener in Dispose, so a new listener
            // needs its removal added there too.
            _settings.backendConnection.AddListener<DialogsReceiveMessage>(OnMessageReceived);
            _settings.backendConnection.AddListener<AlbumStickerReceived>(OnAlbumsStickerReceived);
            _settings.backendConnection.AddListener<GiftsReceived>(OnGiftsReceived);
            _settings.backendConnection.AddListener<MentorOnline>(OnMentorOnlineReceived);
        }

        /// <summary>
        /// Each call skips the next sticker event for that id once; see
        /// OnAlbumsStickerReceivedAsync.
        /// </summary>
        public void PreventStickerAnimation(int id)
        {
            _preventedAlbumsStickersAnimations.Add(id);
        }

        public INotificationCreator notificationCreator
        {
            get;
            set;
        }

        public INotificationBridge notificationBridge
        {
            get;
            private set;
        }

        public void Dispose()
        {
            _settings.backendConnection.RemoveListener<DialogsReceiveMessage>(OnMessageReceived);
            _settings.backendConnection.RemoveListener<AlbumStickerReceived>(OnAlbumsStickerReceived);
            _settings.backendConnection.RemoveListener<GiftsReceived>(OnGiftsReceived);
            _settings.backendConnection.RemoveListener<MentorOnline>(OnMentorOnlineReceived);
        }

        private void OnGiftsReceived(GiftsReceived gift)
        {
            // Only one profile load runs at a time: a load still processing for an earlier gift
            // event is stopped with Break before the new one starts.
            if (_getProfileTask != null && _getProfileTask.state == AsyncTask.State.Processing)
            {
                _getProfileTask.Break();
            }

            _getProfileTask = new FunctionalTaskWithParameter<GiftsReceived>(LoadProfileAndCreateNotification, gift);
            _getProfileTask.Start();
        }

        private IEnumerator LoadProfileAndCreateNotification(ProgressState state, GiftsReceived giftsReceived)
        {
            // Only gifts addressed to the local user matter, and Find returns null when the local
            // user is not among the receivers.
            var meReceiver = giftsReceived.receivers.Find(receiver => receiver.receiverId == _settings.gamePlayerStats.profile.userId);

            if (meReceiver == null)
            {
                yield break;
            }

            // Gifts sent by the local user, and any gift during the tutorial, produce no
            // notification.
            if (giftsReceived.senderId == _settings.gamePlayerStats.profile.userId || _settings.gameRoomState.isTutorial)
            {
                yield break;
            }

            // The profile request is given 0.9 of this task's progress range and its result is
            // read after the request finishes.
            var requestState = state.SubProgressWithResult<Profile>(0.9f);
            yield return requestState.SafeContinue(_settings.backendConnection.SendServerRequestAsync<ProfileGetRequest, Profile>(requestState, new ProfileGetRequest { userId = giftsReceived.senderId }));
            var profile = requestState.result;

            // One notification for each gift entry of the local user, all using the same loaded
            // sender profile; an empty list creates none.
            foreach (var gift in meReceiver.gifts)
            {
                notificationCreator.CreateNotification(NotificationBuilder.CreateNotificationSetting().AddSenderProfile(profile).AddGift(gift.giftId, gift.count).Build());
            }
            requestState.Complete();
        }

        private void OnMessageReceived(DialogsReceiveMessage msg)
        {
            // Exact type match: if the player is already looking at the personal dialog with this
            // sender, the message creates no notification.
            if (SingletonMonoBehaviour<UIManager>.instance.currentScreen.GetType() == typeof(PersonalDialogScreen))
            {
                var screen = (PersonalDialogScreen)SingletonMonoBehaviour<UIManager>.instance.currentScreen;

                if (screen.userId == msg.message.sender.userId)
                {
                    return;
                }
            }

            // Messages from blacklisted senders create no notification.
            if (_settings.gamePlayerStats.blackList.IsPlayerInBlackList(msg.message.sender.userId))
            {
                return;
            }

            notificationCreator.CreateNotification(NotificationBuilder.CreateNotificationSetting().AddSenderProfile(msg.message.sender).AddMessage(msg.message.message.msg).AddSendingFlag(false).Build());
        }

        private void OnMentorOnlineReceived(MentorOnline data)
        {
            notificationCreator.CreateNotification(NotificationBuilder.CreateNotificationSetting().AddSenderProfile(data.mentor).AddType(NotificationType.mentor).Build());
        }

        private void OnAlbumsStickerReceived(AlbumStickerReceived stickerData)
        {
            var lastStickerReceiveTime = new DateTime();

            // Per-id throttle: a repeat within stickerPoolTime seconds of the last accepted event
            // is ignored and does not refresh the stored time. Example: events for id 7 at 0 s, 3
            // s and 6 s; the first is accepted, the second is dropped (|0 - 3| = 3, not above 5),
            // the third is accepted (6 > 5) and stores 6 s.
            if (stickersReceivedTime.TryGetValue(stickerData.stickerId, out lastStickerReceiveTime))
            {
                if (Mathf.Abs((float)(lastStickerReceiveTime - DateTime.Now).TotalSeconds) > stickerPoolTime)
                {
                    CoroutinesHost.StartCoroutine(OnAlbumsStickerReceivedAsync(stickerData));
                    stickersReceivedTime[stickerData.stickerId] = DateTime.Now;
                }
            }
            else
            {
                CoroutinesHost.StartCoroutine(OnAlbumsStickerReceivedAsync(stickerData));
                stickersReceivedTime.Add(stickerData.stickerId, DateTime.Now);
            }
        }

        private IEnumerator OnAlbumsStickerReceivedAsync(AlbumStickerReceived stickerData)
        {
            // Waits rather than drops while animations are paused, checking every 0.1 s.
            while (stickersAnimationsPaused)
            {
                yield return new WaitForSeconds(.1f);
            }

            // Sticker events for other users are ignored entirely, including the statistics event.
            if (_settings.gamePlayerStats.profile.userId == stickerData.userId)
            {
                if (!_preventedAlbumsStickersAnimations.Contains(stickerData.stickerId))
                {
                    // The PlayerPrefs key per sticker id makes the notification card appear only
                    // the first time this sticker is received on this device, while the flying
                    // animation below runs each time.
                    if (!PlayerPrefs.HasKey(PlayerPrefsKeys.showedAlbumSticker + stickerData.stickerId))
                    {
                        notificationCreator.CreateNotification(NotificationBuilder.CreateNotificationSetting().AddAlbumsStickerId(stickerData.stickerId).Build());

                        PlayerPrefs.SetInt(PlayerPrefsKeys.showedAlbumSticker + stickerData.stickerId, 1);
                    }

                    var stickerIconUrl = _settings.gameConfig.albums.GetStickerIconURL(stickerData.stickerId, true);
                    SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Animate(stickerIconUrl, _targetAnimatorName, _settings.inGameNotificationControllerView.stickerPlace, 1L, null, _curveType, _stickersDelay);

                    // Restarting the flush timer on every sticker means the animator is flushed
                    // flushDelay seconds after the last sticker of a burst, not after the first.
                    if (_delayedFlushCoroutine != null)
                    {
                        CoroutinesHost.StopCoroutine(_delayedFlushCoroutine);
                    }

                    _delayedFlushCoroutine = CoroutinesHost.StartCoroutine(DelayeAnimationFlush(_settings.flushDelay));
                }
                else
                {
                    // A prevented event uses up one occurrence of the id and skips the
                    // notification and animation, but the statistics event below is still sent.
                    _preventedAlbumsStickersAnimations.Remove(stickerData.stickerId);
                }

                // Finds the sticker's 1-based row (collection position) and column (position
                // within that collection). Example: the second sticker of the second collection
                // gives row 2, column 2. If no collection holds the id, row ends at collection
                // count + 1 and column at the last collection's sticker count + 1; with no
                // collections both stay 1.
                var row = 1;
                var column = 1;
                foreach (Albums.Collection collection in _settings.gameConfig.albums.collections)
                {
                    var found = false;
                    column = 1;
                    foreach (Sticker sticker in collection.stickers)
                    {
                        if (sticker.id == stickerData.stickerId)
                        {
                            found = true;
                            break;
                        }
                        column++;
                    }
                    if (found) break;
                    row++;
                }
                Statistic.Send(
                    LogKeys.albumsStickerAnimationShown,
                    1,
                    stickerData.stickerId.ToString(), string.Empty, string.Empty,
                    new Dictionary<string, IntOrString>()
                    {
                        { "row", row },
                        { "column", column },
                    }, null);
            }
        }

        /// <summary>
        /// Calls Flush on the animator once the delay has passed; only OnAlbumsStickerReceivedAsync
        /// starts it, stopping any earlier run first.
        /// </summary>
        private IEnumerator DelayeAnimationFlush(float delay)
        {
            yield return new WaitForSeconds(delay);
            SingletonMonoBehaviour<FlyingPrizesAnimator>.instance.Flush(null, null);
        }
    }
}
