/*
 * Exposes a player's stats through getter-only properties and re-raised events, so callers can
 * read them but not change them. Each property reads the wrapped PlayerStats on every access, so
 * values stay current rather than being copied once. Nested parts come back as their own read-only
 * views. The constructor subscribes to five PlayerStats change notifications and forwards each one
 * through a matching public event, and the finalizer removes those same five subscriptions.
 */
using System;
using System.Collections.Generic;
using Kiss.Albums;
using Kiss.Config;
using Kiss.Leagues;
using Kiss.Player;
using Mellemex.Utils;

namespace Kiss.Stats
{
    public class PlayerStatsReadOnly
    {
        /// <summary>
        /// Static accessor that returns the shared read-only view held by PlayerStats, not a
        /// wrapper built from this instance.
        /// </summary>
        public static PlayerStatsReadOnly readOnly => PlayerStats.readOnly;
        /// <summary>
        /// Wrapped stats object, set once in the constructor and protected so subclasses can reach
        /// it.
        /// </summary>
        protected PlayerStats _playerStats;

        /// <summary>
        /// The constructor dereferences playerStats and its money member at once to attach
        /// handlers, so both must be non-null.
        /// </summary>
        public PlayerStatsReadOnly(PlayerStats playerStats)
        {
            _playerStats = playerStats;

            _playerStats.money.onChanged += OnMoneyChanged;
            _playerStats.onGuestCountChanged += OnGuestCountChanged;
            _playerStats.onVipTimeChanged += OnVipTimeChanged;
            _playerStats.onProductChanged += OnProductChanged;
            _playerStats.onMuteSoundSettingsChanged += ChangedMuteSettings;
        }

        /// <summary>
        /// Detaches exactly the five handlers the constructor attached, keeping the pairing
        /// one-to-one.
        /// </summary>
        ~PlayerStatsReadOnly()
        {
            _playerStats.money.onChanged -= OnMoneyChanged;
            _playerStats.onGuestCountChanged -= OnGuestCountChanged;
            _playerStats.onVipTimeChanged -= OnVipTimeChanged;
            _playerStats.onProductChanged -= OnProductChanged;
            _playerStats.onMuteSoundSettingsChanged -= ChangedMuteSettings;
        }

        public ProfileReadOnly profile { get { return _playerStats.profile.readOnly; } }
        
        public bool isNewPlayer { get { return _playerStats.isNewPlayer; } }
        
        public DateTime registeredTime { get { return _playerStats.registeredTime; } }
        
        public int roomId { get { return _playerStats.roomId; } }

        /// <summary>
        /// Converts the money member to ulong on each read; the same member also supplies the
        /// onChanged event hooked in the constructor.
        /// </summary>
        public ulong money { get { return (ulong)_playerStats.money; } }

        public uint guestCount { get { return _playerStats.guestCount; } }
        
        public RoomStatus state { get { return _playerStats.state; } }
        
        public int totalUnreadedMessageCount { get { return _playerStats.totalUnreadedMessageCount; } }
        
        public int totalUnreadedMessageCountWard { get { return _playerStats.totalUnreadedMessageCountWard; } }

        public event Action<ulong> onMoneyChanged;
        /// <summary>
        /// Carries a ulong although guestCount is uint, because it is raised through
        /// OnGuestCountChanged, which takes a ulong.
        /// </summary>
        public event Action<ulong> onGuestCountChanged;
        public event Action onVipTimeChanged;

        public event Action<ProductType, ulong> onProductChanged;

        public event Action<bool> changedMuteSettings;

        public List<string> adPointAvailable { get { return _playerStats.adPointsAvailable; } }

        public bool isVip { get { return _playerStats.isVip; } }

        public ulong vipFinishTime { get { return _playerStats.vipFinishTime; } }

        public bool isSuperVip { get { return _playerStats.isSuperVip; } }
        
        public ulong superVipFinishTime { get { return _playerStats.superVipFinishTime; } }

        public ulong leftTimeForFreeSpin { get { return _playerStats.leftTimeForFreeSpin; } }

        public PlayerContactsReadOnly contacts { get { return _playerStats.contacts.readOnly; } }

        public BlackListReadOnly blackList { get { return _playerStats.blackList.readOnly; } }

        public InventoryReadOnly inventory { get { return _playerStats.inventory.readOnly; } }

        public EffectsInventoryReadOnly effectsInventory { get { return _playerStats.effectsInventory.readOnly; } }

        public PlayerTasksReadOnly userTasks { get { return _playerStats.tasks.readOnly; } }
        
        public LeagueReadOnly league { get { return _playerStats.league.readOnly; } }

        public StarsStateReadOnly leagueStars { get { return _playerStats.leagueStars.readOnly; } }

        public ClanLeagueReadOnly clanLeague { get { return _playerStats.clanLeague.readOnly; } }
        
        /// <summary>
        /// Unlike the neighbouring views, this builds a new ContestStatsReadOnly on each read, so
        /// two reads give two distinct objects.
        /// </summary>
        public ContestStatsReadOnly contestStats { get { return new ContestStatsReadOnly(_playerStats.contestStats); } }
        
        /// <summary>
        /// Null when the wrapped stats hold no clan, through the null-conditional access;
        /// isClanCached below is a separate flag.
        /// </summary>
        public Clans.ClanDataReadOnly clan { get { return _playerStats.clan?.readOnly; } }
        
        public bool isClanCached { get { return _playerStats.isClanCached; } }
        
        public AlbumsStatsReadOnly albums { get { return _playerStats.albums.readOnly; } }
        
        /// <summary>
        /// Reports the wrapped coinsBonusSaleEnabled flag under this name.
        /// </summary>
        public bool christmasEnabled { get { return _playerStats.coinsBonusSaleEnabled; } }
        
        public DateTime referenceTime { get { return _playerStats.referenceTime; } }

        public ShortProfile friendToJoin { get { return _playerStats.friendToJoin; } }

        /// <summary>
        /// Null when the wrapped stats have no stickersBoosters object.
        /// </summary>
        public StickersBoostersReadOnly stickersBoosters { get { return _playerStats.stickersBoosters?.readOnly; } }
        
        public UserInfo userInfo { get { return _playerStats.userInfo; } }

        /// <summary>
        /// Each forwarder checks for subscribers first, so a change with no listeners is dropped
        /// instead of throwing on a null delegate.
        /// </summary>
        protected void OnMoneyChanged(ulong money) { if (onMoneyChanged != null) onMoneyChanged(money); }

        protected void OnGuestCountChanged(ulong count) { if (onGuestCountChanged != null) onGuestCountChanged(count); }

        protected void OnVipTimeChanged() { if (onVipTimeChanged != null) onVipTimeChanged(); }

        protected void OnProductChanged(ProductType type, ulong count) { if (onProductChanged != null) onProductChanged(type, count); }

        protected void ChangedMuteSettings(bool state) { if (changedMuteSettings != null) changedMuteSettings(state); }
    }
}
