/*
 * Gives a read-only view of a player Profile, reached by casting the wrapped object. Scalar
 * getters forward to the profile. List getters build fresh read-only snapshots. Event properties
 * store handlers directly on the profile. The profile's collection-change event is subscribed in
 * OnObjectChanged and relayed with read-only wrappers, and the finalizer removes that
 * subscription. PushSetting and its read-only form hold a named, typed boolean setting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Kiss.Config;
using Kiss.Utils;

namespace Kiss.Player {
    public class ProfileReadOnly : ShortProfileReadOnly {
        /// <summary>
        /// Raised by OnCollectionChanged with read-only wrappers of the player's collection and
        /// gift, together with the config collection.
        /// </summary>
        public Action<CollectionReadOnly, CollectionGiftReadOnly, Kiss.Config.Collection> onCollectionChanged;

        public ProfileReadOnly() {}

        /// <summary>
        /// False when the wrapped object is null or is not a Profile. Most getters below
        /// dereference the profile without a check, so they need this to be true.
        /// </summary>
        public bool isValid {
            get { return _playerProfile != null; }
        }
        public string socialId {
            get { return _playerProfile.socialId; }
        }
        public bool isDeveloper {
            get { return _playerProfile.isDeveloper; }
        }
        public bool isProfileConfirmed {
            get { return _playerProfile.isProfileConfirmed; }
        }
        public string platform {
            get { return _playerProfile.platform; }
        }
        public bool isAgeHidden {
            get { return _playerProfile.isAgeHidden; }
        }
        public bool isCityHidden {
            get { return _playerProfile.isCityHidden; }
        }
        public long birthday {
            get { return _playerProfile.birthday; }
        }
        public string city {
            get { return _playerProfile.city; }
        }
        public string country {
            get { return _playerProfile.country; }
        }
        public int clanId {
            get { return _playerProfile.clanId; }
        }
        public int clanIconId {
            get { return _playerProfile.clanIconId; }
        }
        public ActionLeague.ActionLeagueData actionState {
            get { return _playerProfile.actionState; }
        }
        public bool isInClan {
            get { return _playerProfile.isInClan; }
        }
        public string clanName {
            get { return _playerProfile.clanName; }
        }
        public float clanPoints {
            get { return _playerProfile.clanPoints; }
        }
        public uint clanLeagueId {
            get { return _playerProfile.clanLeagueId; }
        }
        public uint clanLeagueExpire {
            get {
                return _playerProfile.clanLeagueExpire;
            }
        }
        public uint clanPointsTotal {
            get {
                return _playerProfile.clanPointsTotal;
            }
        }
        public ulong kissesCount {
            get { return _playerProfile.kissesCount; }
        }
        public ulong points {
            get { return _playerProfile.points; }
        }
        /// <summary>
        /// The profile's contestPoints is read here as a ulong and also exposes onChanged below, so
        /// its type must convert implicitly to ulong.
        /// </summary>
        public ulong contestPoints {
            get { return _playerProfile.contestPoints; }
        }
        public ulong tourPoints {
            get { return _playerProfile.tourPoints; }
        }
        public ulong giftsCount {
            get { return _playerProfile.giftsCount; }
        }
        public uint profileChangingTime {
            get { return _playerProfile.profileChangingTime; }
        }
        public bool isCupShow {
            get { return _playerProfile.isCupShow; }
        }
        public uint leagueLevel {
            get { return _playerProfile.leagueLevel; }
        }
        public uint leagueExpire {
            get { return _playerProfile.leagueExpire; }
        }
        public bool canReceiveFreeNewbieGift {
            get { return _playerProfile.canReceiveFreeNewbieGift; }
        }
        public bool needConfirm {
            get { return _playerProfile.needConfirm; }
        }
        public bool isVip {
            get { return _playerProfile.isVip; }
        }
        public bool isSuperVip {
            get { return _playerProfile.isSuperVip; }
        }

        /// <summary>
        /// Null when the profile has no gift list. Otherwise each call allocates a new list of
        /// read-only wrappers, and the same pattern holds for the collection getters that follow.
        /// </summary>
        public ReadOnlyCollection<GiftReadOnly> gifts {
            get {
                if (_playerProfile.gifts == null) {
                    return null;
                }
                return _playerProfile.gifts.Select(x => x.readOnly).ToList().AsReadOnly();
            }
        }
        public ReadOnlyCollection<PushSettingReadOnly> pushSettings {
            get {
                if (_playerProfile.pushSettings == null) {
                    return null;
                }
                return _playerProfile.pushSettings.Select(x => x.readOnly).ToList().AsReadOnly();
            }
        }
        public ReadOnlyCollection<CollectionReadOnly> collections {
            get {
                if (_playerProfile.collections == null) {
                    return null;
                }
                return _playerProfile.collections.Select(x => x.readOnly).ToList().AsReadOnly();
            }
        }
        public ReadOnlyCollection<LeagueCupReadOnly> leagueCups {
            get {
                if (_playerProfile.leagueCups == null) {
                    return null;
                }
                return _playerProfile.leagueCups.Select(x => x.readOnly).ToList().AsReadOnly();
            }
        }
        public ReadOnlyCollection<ProductsReadOnly> products {
            get {
                if (_playerProfile.products == null) {
                    return null;
                }
                return _playerProfile.products.Select(x => x.readOnly).ToList().AsReadOnly();
            }
        }

        /// <summary>
        /// Reads and writes the handler stored on the profile itself, so assigning replaces the
        /// profile's handler and affects every other view of that profile.
        /// </summary>
        public Action<Kiss.Config.Collection> onCollectionCompleted {
            get { return _playerProfile.onCollectionCompleted; }
            set { _playerProfile.onCollectionCompleted = value; }
        }
        /// <summary>
        /// The handler lives on the tour points value, not on the profile, and is fired by that
        /// value's onChanged.
        /// </summary>
        public Action<ulong> onTourPointsChanged {
            get { return _playerProfile.tourPoints.onChanged; }
            set { _playerProfile.tourPoints.onChanged = value; }
        }
        public Action<ulong> onContestPointsChanged {
            get { return _playerProfile.contestPoints.onChanged; }
            set { _playerProfile.contestPoints.onChanged = value; }
        }
        public Action onGiftsCountChanged {
            get { return _playerProfile.onGiftsCountChanged; }
            set { _playerProfile.onGiftsCountChanged = value; }
        }
        public Action onKissesCountChanged {
            get { return _playerProfile.onKissesCountChanged; }
            set { _playerProfile.onKissesCountChanged = value; }
        }

        /// <summary>
        /// Returns 0 when there is no profile, unlike the plain getters, which would throw.
        /// </summary>
        public uint GetLeagueCupsCount(uint leagueId) {
            if (_playerProfile == null) {
                return 0;
            }
            return _playerProfile.GetLeagueCupsCount(leagueId);
        }

        public ulong GetProductsAmount(ProductType type) {
            if (_playerProfile == null) {
                return 0;
            }
            return _playerProfile.GetProductsAmount(type);
        }


        /// <summary>
        /// The as cast yields null both when nothing is wrapped and when the wrapped object is some
        /// other type.
        /// </summary>
        private Profile _playerProfile {
            get { return _object as Profile; }
        }

        /// <summary>
        /// Adds this view's handler to the current profile's event each time the wrapped object
        /// changes. Only the finalizer removes a handler, and only from the profile wrapped at that
        /// time.
        /// </summary>
        protected override void OnObjectChanged() {
            if (_playerProfile != null) {
                _playerProfile.onCollectionChanged += OnCollectionChanged;
            }
        }

        /// <summary>
        /// Runs at garbage collection and detaches the relay handler from the profile wrapped at
        /// that moment.
        /// </summary>
        ~ProfileReadOnly() {
            if (_playerProfile != null) {
                _playerProfile.onCollectionChanged -= OnCollectionChanged;
            }
        }

        /// <summary>
        /// Converts the player's collection and gift to their read-only wrappers. The event is
        /// raised only if some handler is attached.
        /// </summary>
        private void OnCollectionChanged(Collection playerCollection, CollectionGift playerCollectionGift, Kiss.Config.Collection collection) {
            if (onCollectionChanged != null) {
                onCollectionChanged(playerCollection.readOnly, playerCollectionGift.readOnly, collection);
            }
        }
    }


#region PushSettings
    /// <summary>
    /// A named, typed setting with a boolean value. Its copy constructors take either form and
    /// require a non-null source.
    /// </summary>
    [Serializable]
    public class PushSetting
        : ReadOnlyProvider<PushSettingReadOnly>
    {
        public string name;
        public string type;
        public bool value;

        public PushSetting()
        {}
        public PushSetting(PushSetting other)
        {
            name = other.name;
            type = other.type;
            value = other.value;
        }
        public PushSetting(PushSettingReadOnly other)
        {
            name = other.name;
            type = other.type;
            value = other.value;
        }
    }

    public class PushSettingReadOnly : ReadOnlyBase<PushSetting>
    {
        public PushSettingReadOnly()
        {}

        public string name {
            get { return _object.name; }
        }

        public string type {
            get { return _object.type; }
        }

        public bool value {
            get { return _object.value; }
        }
    }
    #endregion
}
