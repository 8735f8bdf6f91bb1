/*
 * Holds everything the in-game notification classes share: the room state, player stats, backend
 * connection, game config and view given to the constructor, plus timing values, a verbose-logging
 * flag, shared visual settings, the shower and one processor per notification kind. Timing values
 * and processors are filled in afterwards by the settings builder, and the shower by the
 * controller. Each processor setter also records the processor in a list, which isProcessorsEmpty
 * scans to report whether every recorded processor is empty.
 */
using System.Collections.Generic;
using Kiss.Config;
using Kiss.InGameNotification;
using Kiss.Network;
using Kiss.Room;
using Kiss.Stats;
using UnityEngine.Events;

namespace Kiss.InGameNotification
{
    public class InGameNotificationSetting : IInGameNotificationSetting
    {
        /// <summary>
        /// Backing fields for the nine processors; each generic type names the commands invoker,
        /// model and command interfaces for that notification kind.
        /// </summary>
        private INotificationProcessorAlbumSticker<INotificationCommandsInvoker<INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>>, INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>> _notificationProcessorAlbumSticker;
        private INotificationProcessorChat<INotificationCommandsInvoker<INotificationModelChat, INotificationCommand<INotificationModelChat>>, INotificationModelChat, INotificationCommand<INotificationModelChat>> _notificationProcessorChat;
        private INotificationProcessorGift<INotificationCommandsInvoker<INotificationModelGift, INotificationCommand<INotificationModelGift>>, INotificationModelGift, INotificationCommand<INotificationModelGift>> _notificationProcessorGift;
        private INotificationProcessorKiss<INotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>>, INotificationModelKiss, INotificationCommand<INotificationModelKiss>> _notificationProcessorKiss;
        private INotificationProcessorMessage<INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>>, INotificationModelMessage, INotificationCommand<INotificationModelMessage>> _notificationProcessorMessage;
        private INotificationProcessorReward<INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>>, INotificationModelReward, INotificationCommand<INotificationModelReward>> _notificationProcessorReward;
        private INotificationProcessorText<INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>>, INotificationModelText, INotificationCommand<INotificationModelText>> _notificationProcessorText;
        private INotificationProcessorRole<INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>>, INotificationModelRole, INotificationCommand<INotificationModelRole>> _notificationProcessorRole;
        /// <summary>
        /// Backs the notificationProcessorMentor property.
        /// </summary>
        private INotificationProcessorMentor<INotificationCommandsInvoker<INotificationModelMentor, INotificationCommand<INotificationModelMentor>>, INotificationModelMentor, INotificationCommand<INotificationModelMentor>> _notificationProcessorAction;

        /// <summary>
        /// Only the five context objects are taken here; processors, delays and logging stay at
        /// null, 0 and false until the builder sets them.
        /// </summary>
        public InGameNotificationSetting(RoomState gameRoomState, PlayerStats gamePlayerStats, BackendConnection backendConnection, GameConfig gameConfig, IInGameNotificationControllerView inGameNotificationControllerView)
        {
            this.gameRoomState = gameRoomState;
            this.gamePlayerStats = gamePlayerStats;
            this.backendConnection = backendConnection;
            this.gameConfig = gameConfig;
            this.inGameNotificationControllerView = inGameNotificationControllerView;
            // The emptiness list starts empty and grows only through the processor setters;
            // sharedNotificationSettings is created here so the builder can write its values
            // before Build.
            _processorsEmpty = new List<IEmpty>();
            sharedNotificationSettings = new SharedNotificationSettings();
        }

        /// <summary>
        /// True when every processor assigned so far reports isEmpty, and also when none has been
        /// assigned; the scan stops at the first processor that is not empty.
        /// </summary>
        public bool isProcessorsEmpty
        {
            get
            {
                foreach (var processor in _processorsEmpty)
                {
                    if (!processor.isEmpty)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Set by AddNotificationAppearingDelay on the builder, in seconds.
        /// </summary>
        public float delay
        {
            get;
            set;
        }

        /// <summary>
        /// Seconds the controller waits after the last sticker animation before flushing the
        /// animator.
        /// </summary>
        public float flushDelay
        {
            get;
            set;
        }

        /// <summary>
        /// When true, NotificationBridge writes a Debug.Log line naming each of its methods as it
        /// runs.
        /// </summary>
        public bool isVerboseLoggingEnabled
        {
            get;
            set;
        }

        /// <summary>
        /// Set only by the constructor; the controller reads the tutorial flag, profile, blacklist,
        /// backend listeners and albums config through these properties.
        /// </summary>
        public RoomState gameRoomState
        {
            get;
            private set;
        }

        public PlayerStats gamePlayerStats
        {
            get;
            private set;
        }

        public BackendConnection backendConnection
        {
            get;
            private set;
        }

        public GameConfig gameConfig
        {
            get;
            private set;
        }

        /// <summary>
        /// The view whose stickerPlace is the target of sticker animations and gift popups, and
        /// whose Init the builder calls with all nine commands invokers.
        /// </summary>
        public IInGameNotificationControllerView inGameNotificationControllerView
        {
            get;
            private set;
        }

        /// <summary>
        /// Created by the constructor and never replaced; the builder writes move time and
        /// collapsing swipe values into it and passes it to the view's Init.
        /// </summary>
        public ISharedNotificationSettings sharedNotificationSettings
        {
            get;
            private set;
        }

        /// <summary>
        /// Has a public setter because the controller assigns it in its own constructor, after the
        /// builder has finished.
        /// </summary>
        public INotificationsShower notificationsShower
        {
            get;
            set;
        }

        /// <summary>
        /// Every processor setter appends the value to the emptiness list, so assigning the same
        /// property twice leaves both the old and the new processor in the list, and both are
        /// checked by isProcessorsEmpty.
        /// </summary>
        public INotificationProcessorAlbumSticker<INotificationCommandsInvoker<INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>>, INotificationModelAlbumSticker, INotificationCommand<INotificationModelAlbumSticker>> notificationProcessorAlbumSticker
        {
            get
            {
                return _notificationProcessorAlbumSticker;
            }
            set
            {
                _notificationProcessorAlbumSticker = value;
                _processorsEmpty.Add(_notificationProcessorAlbumSticker);
            }
        }

        public INotificationProcessorChat<INotificationCommandsInvoker<INotificationModelChat, INotificationCommand<INotificationModelChat>>, INotificationModelChat, INotificationCommand<INotificationModelChat>> notificationProcessorChat
        {
            get
            {
                return _notificationProcessorChat;
            }
            set
            {
                _notificationProcessorChat = value;
                _processorsEmpty.Add(_notificationProcessorChat);
            }
        }

        public INotificationProcessorGift<INotificationCommandsInvoker<INotificationModelGift, INotificationCommand<INotificationModelGift>>, INotificationModelGift, INotificationCommand<INotificationModelGift>> notificationProcessorGift
        {
            get
            {
                return _notificationProcessorGift;
            }
            set
            {
                _notificationProcessorGift = value;
                _processorsEmpty.Add(_notificationProcessorGift);
            }
        }

        public INotificationProcessorKiss<INotificationCommandsInvoker<INotificationModelKiss, INotificationCommand<INotificationModelKiss>>, INotificationModelKiss, INotificationCommand<INotificationModelKiss>> notificationProcessorKiss
        {
            get
            {
                return _notificationProcessorKiss;
            }
            set
            {
                _notificationProcessorKiss = value;
                _processorsEmpty.Add(_notificationProcessorKiss);
            }
        }

        public INotificationProcessorMessage<INotificationCommandsInvoker<INotificationModelMessage, INotificationCommand<INotificationModelMessage>>, INotificationModelMessage, INotificationCommand<INotificationModelMessage>> notificationProcessorMessage
        {
            get
            {
                return _notificationProcessorMessage;
            }
            set
            {
                _notificationProcessorMessage = value;
                _processorsEmpty.Add(_notificationProcessorMessage);
            }
        }

        public INotificationProcessorReward<INotificationCommandsInvoker<INotificationModelReward, INotificationCommand<INotificationModelReward>>, INotificationModelReward, INotificationCommand<INotificationModelReward>> notificationProcessorReward
        {
            get
            {
                return _notificationProcessorReward;
            }
            set
            {
                _notificationProcessorReward = value;
                _processorsEmpty.Add(_notificationProcessorReward);
            }
        }

        public INotificationProcessorText<INotificationCommandsInvoker<INotificationModelText, INotificationCommand<INotificationModelText>>, INotificationModelText, INotificationCommand<INotificationModelText>> notificationProcessorText
        {
            get
            {
                return _notificationProcessorText;
            }
            set
            {
                _notificationProcessorText = value;
                _processorsEmpty.Add(_notificationProcessorText);
            }
        }

        public INotificationProcessorRole<INotificationCommandsInvoker<INotificationModelRole, INotificationCommand<INotificationModelRole>>, INotificationModelRole, INotificationCommand<INotificationModelRole>> notificationProcessorRole
        {
            get
            {
                return _notificationProcessorRole;
            }
            set
            {
                _notificationProcessorRole = value;
                _processorsEmpty.Add(_notificationProcessorRole);
            }
        }

        public INotificationProcessorMentor<INotificationCommandsInvoker<INotificationModelMentor, INotificationCommand<INotificationModelMentor>>, INotificationModelMentor, INotificationCommand<INotificationModelMentor>> notificationProcessorMentor
        {
            get
            {
                return _notificationProcessorAction;
            }
            set
            {
                _notificationProcessorAction = value;
                _processorsEmpty.Add(_notificationProcessorAction);
            }
        }

        /// <summary>
        /// Holds every processor assigned through a setter, in assignment order; typed as IEmpty so
        /// the getter can ask each one for isEmpty regardless of its model type.
        /// </summary>
        private readonly List<IEmpty> _processorsEmpty;
    }
}
