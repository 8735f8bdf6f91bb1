/*
 * Drives one on-screen notification slot fed by nine processors. The constructor hooks every
 * processor's enqueued and closed events. An enqueue starts a coroutine loop wrapped in a
 * FunctionalTask, which shows the next model in fixed priority order, waits the move time plus its
 * display delay, hides it and waits the move time again, until all processors are empty. A closed
 * notification or a new kiss breaks the running loop and starts a variant that hides the current
 * notification first. _isNotificationSowned and _currentProcessorType describe what is on screen,
 * and _notificationLoopTask is null when no loop has been started or the last one ran dry.
 */
using System;
using System.Collections;
using Kiss.InGameNotification;
using Kiss.UI;
using Kiss.UI.Room;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.InGameNotification
{
    public class NotificationsShower : INotificationsShower, IDisposable
    {
        /// <summary>
        /// True from the Show command in ShowNextNotificationInLine until
        /// HideCurrentlyShownedNotification() runs. Replacing, persisting and hiding all do nothing
        /// while it is false.
        /// </summary>
        private bool _isNotificationSowned;

        private readonly IInGameNotificationSetting _settings;

        /// <summary>
        /// Which processor owns the shown notification. Mentor is tracked as Action, and a gift
        /// overflow notice as Text. None makes the timed hide skip entirely.
        /// </summary>
        private CurrentProcessorType _currentProcessorType;
        /// <summary>
        /// The loop currently scheduling the slot. Each loop sets it back to null when the queue
        /// runs dry, which is how OnNotificationEnqued knows to start a new one.
        /// </summary>
        private FunctionalTask _notificationLoopTask;

        public NotificationsShower(IInGameNotificationSetting settings)
        {
            _settings = settings;

            // Every processor's closed event restarts scheduling through OnNotificationClosed.
            _settings.notificationProcessorMessage.onNotificationClosed += OnNotificationClosed;
            _settings.notificationProcessorKiss.onNotificationClosed += OnNotificationClosed;
            _settings.notificationProcessorGift.onNotificationClosed += OnNotificationClosed;
            _settings.notificationProcessorChat.onNotificationClosed += OnNotificationClosed;
            _settings.notificationProcessorReward.onNotificationClosed += OnNotificationClosed;
            _settings.notificationProcessorAlbumSticker.onNotificationClosed += OnNotificationClosed;
            _settings.notificationProcessorText.onNotificationClosed += OnNotificationClosed;
            _settings.notificationProcessorRole.onNotificationClosed += OnNotificationClosed;
            _settings.notificationProcessorMentor.onNotificationClosed += OnNotificationClosed;

            _settings.notificationProcessorMessage.onNotificationEnqued += OnNotificationEnqued;
            // Kiss enqueues get their own handler, which preempts whatever is showing instead of
            // waiting for the loop.
            _settings.notificationProcessorKiss.onNotificationEnqued += OnNotificationKissProcessorOnEnqued;
            _settings.notificationProcessorGift.onNotificationEnqued += OnNotificationEnqued;
            _settings.notificationProcessorChat.onNotificationEnqued += OnNotificationEnqued;
            _settings.notificationProcessorReward.onNotificationEnqued += OnNotificationEnqued;
            _settings.notificationProcessorAlbumSticker.onNotificationEnqued += OnNotificationEnqued;
            _settings.notificationProcessorText.onNotificationEnqued += OnNotificationEnqued;
            _settings.notificationProcessorRole.onNotificationEnqued += OnNotificationEnqued;
            _settings.notificationProcessorMentor.onNotificationEnqued += OnNotificationEnqued;
        }

        /// <summary>
        /// Removes exactly the handlers the constructor added, including the separate kiss enqueue
        /// handler.
        /// </summary>
        public void Dispose()
        {
            _settings.notificationProcessorMessage.onNotificationClosed -= OnNotificationClosed;
            _settings.notificationProcessorKiss.onNotificationClosed -= OnNotificationClosed;
            _settings.notificationProcessorGift.onNotificationClosed -= OnNotificationClosed;
            _settings.notificationProcessorChat.onNotificationClosed -= OnNotificationClosed;
            _settings.notificationProcessorReward.onNotificationClosed -= OnNotificationClosed;
            _settings.notificationProcessorAlbumSticker.onNotificationClosed -= OnNotificationClosed;
            _settings.notificationProcessorText.onNotificationClosed -= OnNotificationClosed;
            _settings.notificationProcessorRole.onNotificationClosed -= OnNotificationClosed;
            _settings.notificationProcessorMentor.onNotificationClosed -= OnNotificationClosed;

            _settings.notificationProcessorMessage.onNotificationEnqued -= OnNotificationEnqued;
            _settings.notificationProcessorKiss.onNotificationEnqued -= OnNotificationKissProcessorOnEnqued;
            _settings.notificationProcessorGift.onNotificationEnqued -= OnNotificationEnqued;
            _settings.notificationProcessorChat.onNotificationEnqued -= OnNotificationEnqued;
            _settings.notificationProcessorReward.onNotificationEnqued -= OnNotificationEnqued;
            _settings.notificationProcessorAlbumSticker.onNotificationEnqued -= OnNotificationEnqued;
            _settings.notificationProcessorText.onNotificationEnqued -= OnNotificationEnqued;
            _settings.notificationProcessorRole.onNotificationEnqued -= OnNotificationEnqued;
            _settings.notificationProcessorMentor.onNotificationEnqued -= OnNotificationEnqued;
        }

        /// <summary>
        /// Hides the shown notification only when it belongs to the given processor type. It goes
        /// through the same path as a closed event, so the queue continues afterwards.
        /// </summary>
        public void HideCurrentlyShownedNotificationIn(CurrentProcessorType processorForHiding)
        {
            if (_currentProcessorType == processorForHiding)
            {
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[HideCurrentlyShownedNotificationIn] _currentProcessor: " + processorForHiding);

                OnNotificationClosed();
            }
        }

        /// <summary>
        /// Restarts scheduling after a close. A loop still processing is broken so that two loops
        /// never drive the slot at once. HideAndNotificationLoop then hides the current
        /// notification and resumes the queue. A new loop starts even when none was running.
        /// </summary>
        private void OnNotificationClosed()
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[OnNotificationClosed]");

            // Only a task still in Processing state is broken; a finished task is simply replaced.
            if (_notificationLoopTask != null && _notificationLoopTask.state == AsyncTask.State.Processing)
            {
                _notificationLoopTask.Break();
            }

            _notificationLoopTask = new FunctionalTask(HideAndNotificationLoop);
            _notificationLoopTask.Start();
        }

        /// <summary>
        /// Nothing else happens if the processor that just enqueued is the one on screen and can
        /// update it in place. Otherwise a loop is started only when none exists. A running loop
        /// rechecks isProcessorsEmpty each cycle, so it reaches the new item on its own.
        /// </summary>
        private void OnNotificationEnqued(object sender)
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[OnNotificationEnqued] _notificationLoopTask: " + _notificationLoopTask);

            if (ChangeContanteIfNotificationShowned(sender))
                return;

            if (_notificationLoopTask == null)
            {
                _notificationLoopTask = new FunctionalTask(NotificationLoop);
                _notificationLoopTask.Start();
            }
        }

        /// <summary>
        /// Swaps the shown content for the next queued notification from the same sender, for
        /// Message, Gift and Mentor only, by executing a new Show command on that processor's
        /// invoker. The running loop is left untouched, so the swapped-in content shares the
        /// remaining display time. Returns true only when a matching model was found; false sends
        /// the caller down the normal loop path.
        /// </summary>
        private bool ChangeContanteIfNotificationShowned(object sender)
        {
            if (!_isNotificationSowned)
                return false;

            if (sender == _settings.notificationProcessorMessage && _currentProcessorType == CurrentProcessorType.Message)
            {
                if (_settings.isVerboseLoggingEnabled)
                    Debug.Log("[ChangeContanteIfNotificationShowned] ");

                INotificationModelMessage model = _settings.notificationProcessorMessage.GetSimilarNotificationAsLast();
                if (model != null)
                {
                    // The shown type stays Message, and no hide happens between the old and new
                    // content.
                    _settings.notificationProcessorMessage.commandsInvoker.Execute(new NotificationCommandMessageShow(model));
                    return true;
                }
            }
            else if (sender == _settings.notificationProcessorGift && _currentProcessorType == CurrentProcessorType.Gift)
            {
                INotificationModelGift model = _settings.notificationProcessorGift.GetSimilarNotificationAsLast();
                if (model != null)
                {
                    _settings.notificationProcessorGift.commandsInvoker.Execute(new NotificationCommandGiftShow(model));
                    return true;
                }
            }
            else if (sender == _settings.notificationProcessorMentor && _currentProcessorType == CurrentProcessorType.Action)
            {
                INotificationModelMentor model = _settings.notificationProcessorMentor.GetSimilarNotificationAsLast();
                if (model != null)
                {
                    _settings.notificationProcessorMentor.commandsInvoker.Execute(new NotificationCommandMentorShow(model));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A kiss always preempts: any processing loop is broken, and HideAndKissNotificationLoop
        /// starts even when no loop was running, unlike the normal enqueue path.
        /// </summary>
        private void OnNotificationKissProcessorOnEnqued(object sender)
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[OnNotificationKissProcessorOnEnqued] _notificationLoopTask: " + _notificationLoopTask);

            if (_notificationLoopTask != null && _notificationLoopTask.state == AsyncTask.State.Processing)
            {
                _notificationLoopTask.Break();
            }

            _notificationLoopTask = new FunctionalTask(HideAndKissNotificationLoop);
            _notificationLoopTask.Start();
        }

        /// <summary>
        /// Runs one cycle per notification: show it, wait the move time plus its delay, hide it
        /// after the processor's before-showing delay, then wait the move time again. Example: a
        /// move time of 0.5 s and a delay of 4 s give 4.5 s before the hide, plus 0.5 s before the
        /// next show.
        /// </summary>
        private IEnumerator NotificationLoop(ProgressState state)
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[NotificationLoop] _settings.IsProcessorsEmpty: " + _settings.isProcessorsEmpty);

            // isProcessorsEmpty is rechecked each cycle, so items enqueued while this loop runs
            // are shown by it.
            while (!_settings.isProcessorsEmpty)
            {
                float delay = ShowNextNotificationInLine();
                yield return new WaitForSeconds(_settings.sharedNotificationSettings.notificationMoveTime + delay);

                yield return HideCurrentlyShownedNotification(state);
                yield return new WaitForSeconds(_settings.sharedNotificationSettings.notificationMoveTime);
            }

            // Lets the next OnNotificationEnqued start a fresh loop.
            _notificationLoopTask = null;
        }

        /// <summary>
        /// Runs the same cycle as NotificationLoop, preceded by hiding what is on screen and
        /// waiting one move time, so the hide finishes before the next show starts.
        /// </summary>
        private IEnumerator HideAndNotificationLoop(ProgressState state)
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[HideAndNotificationLoop] _settings.IsProcessorsEmpty: " + _settings.isProcessorsEmpty);

            yield return HideCurrentlyShownedNotification(state);
            yield return new WaitForSeconds(_settings.sharedNotificationSettings.notificationMoveTime);

            while (!_settings.isProcessorsEmpty)
            {
                float delay = ShowNextNotificationInLine();
                yield return new WaitForSeconds(_settings.sharedNotificationSettings.notificationMoveTime + delay);

                yield return HideCurrentlyShownedNotification(state);
                yield return new WaitForSeconds(_settings.sharedNotificationSettings.notificationMoveTime);
            }

            _notificationLoopTask = null;
        }

        /// <summary>
        /// Makes room for a kiss. A shown notification of any other type is handed back to its
        /// processor through PersistLastNotification and then hidden, while a kiss already on
        /// screen is simply hidden and not handed back. After hiding, the loop waits the move time
        /// plus 3 extra seconds. The normal cycle that follows dequeues the kiss first, because
        /// Kiss leads the priority order.
        /// </summary>
        private IEnumerator HideAndKissNotificationLoop(ProgressState state)
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[HideAndKissNotificationLoop] _isNotificationSowned: " + _isNotificationSowned);

            if (_isNotificationSowned && _currentProcessorType != CurrentProcessorType.Kiss)
            {
                PersistLastNotification();
            }

            yield return HideCurrentlyShownedNotification(state);
            yield return new WaitForSeconds(_settings.sharedNotificationSettings.notificationMoveTime + 3);

            while (!_settings.isProcessorsEmpty)
            {
                float delay = ShowNextNotificationInLine();
                yield return new WaitForSeconds(_settings.sharedNotificationSettings.notificationMoveTime + delay);

                yield return HideCurrentlyShownedNotification(state);
                yield return new WaitForSeconds(_settings.sharedNotificationSettings.notificationMoveTime);
            }

            _notificationLoopTask = null;
        }

        /// <summary>
        /// Timed hide: looks up the shown processor's before-showing delay, waits it when positive,
        /// then hides. It does nothing, not even wait, when no processor is current.
        /// </summary>
        private IEnumerator HideCurrentlyShownedNotification(ProgressState state)
        {
            if (_currentProcessorType != CurrentProcessorType.None)
            {
                float beforeShowingDelay = 0;
                switch (_currentProcessorType)
                {
                    case CurrentProcessorType.AlbumSticker:
                        beforeShowingDelay = _settings.notificationProcessorAlbumSticker.GetBeforeShowingDelay();
                        break;
                    case CurrentProcessorType.Chat:
                        beforeShowingDelay = _settings.notificationProcessorChat.GetBeforeShowingDelay();
                        break;
                    case CurrentProcessorType.Gift:
                        beforeShowingDelay = _settings.notificationProcessorGift.GetBeforeShowingDelay();
                        break;
                    case CurrentProcessorType.Kiss:
                        beforeShowingDelay = _settings.notificationProcessorKiss.GetBeforeShowingDelay();
                        break;
                    case CurrentProcessorType.Message:
                        beforeShowingDelay = _settings.notificationProcessorMessage.GetBeforeShowingDelay();
                        break;
                    case CurrentProcessorType.Reward:
                        beforeShowingDelay = _settings.notificationProcessorReward.GetBeforeShowingDelay();
                        break;
                    case CurrentProcessorType.Text:
                        beforeShowingDelay = _settings.notificationProcessorText.GetBeforeShowingDelay();
                        break;
                    case CurrentProcessorType.Role:
                        beforeShowingDelay = _settings.notificationProcessorRole.GetBeforeShowingDelay();
                        break;
                    case CurrentProcessorType.Action:
                        beforeShowingDelay = _settings.notificationProcessorMentor.GetBeforeShowingDelay();
                        break;
                }

                if (beforeShowingDelay > 0)
                {
                    yield return new WaitForSeconds(beforeShowingDelay);
                }

                // The synchronous hide runs after the wait, so it acts on whatever is shown at
                // that moment.
                HideCurrentlyShownedNotification();
            }
        }

        /// <summary>
        /// Polls processors in a fixed order: Kiss, Message, Chat, Gift, Reward, AlbumSticker,
        /// Text, Role, Mentor. The first non-null model is shown and its display delay returned.
        /// Because each pass returns on the first hit, a later processor's items wait while any
        /// earlier processor still has items.
        /// </summary>
        private float ShowNextNotificationInLine()
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[ShowNextNotificationInLine] _settings.IsProcessorsEmpty: " + _settings.isProcessorsEmpty);

            while (!_settings.isProcessorsEmpty)
            {
                var notificationModelKiss = _settings.notificationProcessorKiss.DequeueNotification();
                if (notificationModelKiss != null)
                {
                    // Kiss notifications, and chat notifications below, that are dequeued while
                    // RoomScreen is current are discarded, and the scan restarts from Kiss.
                    if (SingletonMonoBehaviour<UIManager>.instance.currentScreen.GetType() == typeof(RoomScreen))
                        continue;

                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.Kiss;
                    _settings.notificationProcessorKiss.commandsInvoker.Execute(new NotificationCommandKissShow(notificationModelKiss));
                    // A showingDelay of 0 falls back to the shared default. With _settings.delay
                    // at 4, a model with showingDelay 0 yields 4 and one with 2 yields 2.
                    return notificationModelKiss.showingDelay == 0 ? _settings.delay : notificationModelKiss.showingDelay;
                }

                var notificationModelMessage = _settings.notificationProcessorMessage.DequeueNotification();
                if (notificationModelMessage != null)
                {
                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.Message;
                    _settings.notificationProcessorMessage.commandsInvoker.Execute(new NotificationCommandMessageShow(notificationModelMessage));
                    return notificationModelMessage.showingDelay == 0 ? _settings.delay : notificationModelMessage.showingDelay;
                }

                var model_chat = _settings.notificationProcessorChat.DequeueNotification();
                if (model_chat != null)
                {
                    if (SingletonMonoBehaviour<UIManager>.instance.currentScreen.GetType() == typeof(RoomScreen))
                        continue;

                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.Chat;
                    _settings.notificationProcessorChat.commandsInvoker.Execute(new NotificationCommandChatShow(model_chat));
                    return model_chat.showingDelay == 0 ? _settings.delay : model_chat.showingDelay;
                }

                var notificationModelGift = _settings.notificationProcessorGift.DequeueNotification();
                if (notificationModelGift != null)
                {
                    _isNotificationSowned = true;
                    // When the gift processor reports overflow, Reset is called, and a localized
                    // text notice is shown in place of this gift through the text processor's
                    // invoker. The notice is executed directly rather than enqueued, so
                    // NotificationProcessorText's eight-second throttle does not apply. The slot
                    // is tracked as Text so that the later hide goes to the text processor.
                    if (_settings.notificationProcessorGift.isOverflowed)
                    {
                        _settings.notificationProcessorGift.Reset();
                        _currentProcessorType = CurrentProcessorType.Text;
                        NotificationModelText model = new NotificationModelText(LocalizationData.instance.GetString("unity_notification_gifts_tomuchtoshow",
                           "You have many more gifts that will not be shown here."));
                        _settings.notificationProcessorText.commandsInvoker.Execute(new NotificationCommandTextShow(model));
                        return model.showingDelay == 0 ? _settings.delay : model.showingDelay;
                    }

                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.Gift;
                    _settings.notificationProcessorGift.commandsInvoker.Execute(new NotificationCommandGiftShow(notificationModelGift));
                    return notificationModelGift.showingDelay == 0 ? _settings.delay : notificationModelGift.showingDelay;
                }

                var notificationModelReward = _settings.notificationProcessorReward.DequeueNotification();
                if (notificationModelReward != null)
                {
                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.Reward;
                    _settings.notificationProcessorReward.commandsInvoker.Execute(new NotificationCommandRewardShow(notificationModelReward));
                    return notificationModelReward.showingDelay == 0 ? _settings.delay : notificationModelReward.showingDelay;
                }

                var notificationModelAlbumSticker = _settings.notificationProcessorAlbumSticker.DequeueNotification();
                if (notificationModelAlbumSticker != null)
                {
                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.AlbumSticker;
                    _settings.notificationProcessorAlbumSticker.commandsInvoker.Execute(new NotificationCommandAlbumStickerShow(notificationModelAlbumSticker));
                    return notificationModelAlbumSticker.showingDelay == 0 ? _settings.delay : notificationModelAlbumSticker.showingDelay;
                }

                var notificationModelText = _settings.notificationProcessorText.DequeueNotification();
                if (notificationModelText != null)
                {
                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.Text;
                    _settings.notificationProcessorText.commandsInvoker.Execute(new NotificationCommandTextShow(notificationModelText));
                    return notificationModelText.showingDelay == 0 ? _settings.delay : notificationModelText.showingDelay;
                }

                var notificationModelRole = _settings.notificationProcessorRole.DequeueNotification();
                if (notificationModelRole != null)
                {
                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.Role;
                    _settings.notificationProcessorRole.commandsInvoker.Execute(new NotificationCommandRoleShow(notificationModelRole));
                    return notificationModelRole.showingDelay == 0 ? _settings.delay : notificationModelRole.showingDelay;
                }

                var notificationModelMentor = _settings.notificationProcessorMentor.DequeueNotification();
                if (notificationModelMentor != null)
                {
                    _isNotificationSowned = true;
                    _currentProcessorType = CurrentProcessorType.Action;
                    _settings.notificationProcessorMentor.commandsInvoker.Execute(new NotificationCommandMentorShow(notificationModelMentor));
                    return notificationModelMentor.showingDelay == 0 ? _settings.delay : notificationModelMentor.showingDelay;
                }
            }

            // Reached only once the processors report empty; marking None makes the following
            // timed hide a no-op.
            _currentProcessorType = CurrentProcessorType.None;
            return _settings.delay;
        }

        /// <summary>
        /// Hands the shown notification's model back to its processor through EnqueueLastDequeued.
        /// Returns true when that happened, and false when nothing was shown or the type was None.
        /// </summary>
        private bool PersistLastNotification()
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[PersistLastNotification] _currentProcessor != null && _isNotificationSowned: " + (_currentProcessorType != CurrentProcessorType.None && _isNotificationSowned));

            if (_isNotificationSowned)
            {
                switch (_currentProcessorType)
                {
                    case CurrentProcessorType.AlbumSticker:
                        _settings.notificationProcessorAlbumSticker.EnqueueLastDequeued();
                        return true;
                    case CurrentProcessorType.Chat:
                        _settings.notificationProcessorChat.EnqueueLastDequeued();
                        return true;
                    case CurrentProcessorType.Gift:
                        _settings.notificationProcessorGift.EnqueueLastDequeued();
                        return true;
                    case CurrentProcessorType.Kiss:
                        _settings.notificationProcessorKiss.EnqueueLastDequeued();
                        return true;
                    case CurrentProcessorType.Message:
                        _settings.notificationProcessorMessage.EnqueueLastDequeued();
                        return true;
                    case CurrentProcessorType.Reward:
                        _settings.notificationProcessorReward.EnqueueLastDequeued();
                        return true;
                    case CurrentProcessorType.Text:
                        _settings.notificationProcessorText.EnqueueLastDequeued();
                        return true;
                    case CurrentProcessorType.Role:
                        _settings.notificationProcessorRole.EnqueueLastDequeued();
                        return true;
                    case CurrentProcessorType.Action:
                        _settings.notificationProcessorMentor.EnqueueLastDequeued();
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sends the type-specific Hide command to the shown processor's invoker, then marks the
        /// slot empty. It does nothing when nothing is shown.
        /// </summary>
        private void HideCurrentlyShownedNotification()
        {
            if (_settings.isVerboseLoggingEnabled)
                Debug.Log("[HideCurrentlyShownedNotification] _isNotificationSowned: " + _isNotificationSowned);

            if (_isNotificationSowned)
            {
                switch (_currentProcessorType)
                {
                    case CurrentProcessorType.AlbumSticker:
                        _settings.notificationProcessorAlbumSticker.commandsInvoker.Execute(new NotificationCommandAlbumStickerHide());
                        break;
                    case CurrentProcessorType.Chat:
                        _settings.notificationProcessorChat.commandsInvoker.Execute(new NotificationCommandChatHide());
                        break;
                    case CurrentProcessorType.Gift:
                        _settings.notificationProcessorGift.commandsInvoker.Execute(new NotificationCommandGiftHide());
                        break;
                    case CurrentProcessorType.Kiss:
                        _settings.notificationProcessorKiss.commandsInvoker.Execute(new NotificationCommandKissHide());
                        break;
                    case CurrentProcessorType.Message:
                        _settings.notificationProcessorMessage.commandsInvoker.Execute(new NotificationCommandMessageHide());
                        break;
                    case CurrentProcessorType.Reward:
                        _settings.notificationProcessorReward.commandsInvoker.Execute(new NotificationCommandRewardHide());
                        break;
                    case CurrentProcessorType.Text:
                        _settings.notificationProcessorText.commandsInvoker.Execute(new NotificationCommandTextHide());
                        break;
                    case CurrentProcessorType.Role:
                        _settings.notificationProcessorRole.commandsInvoker.Execute(new NotificationCommandRoleHide());
                        break;
                    case CurrentProcessorType.Action:
                        // Mentor notifications are hidden with the Action hide command, matching
                        // the Action type they are shown under.
                        _settings.notificationProcessorMentor.commandsInvoker.Execute(new NotificationCommandActionHide());
                        break;
                }

                // Clearing both here is what makes later replace, persist and hide calls treat the
                // slot as empty.
                _currentProcessorType = CurrentProcessorType.None;
                _isNotificationSowned = false;
            }
        }
    }
}
