/*
 * Holds a player's full serialized profile: synced tour and contest point counters, kiss and gift
 * counts, gifts, collections, league cups, products, and league and clan data. The point counters
 * are ServerSyncValue wrappers that the serializer reads and writes through private plain-ulong
 * properties. Gameplay mutations (AddCollections, AddGifts, AddLeagueCup, ResetTourPoints) change
 * local state at once and return a RevertAction that undoes that change, so a caller can roll it
 * back. AddGifts then calls CheckHat and CheckCollectionGift, which use GameConfig to equip a hat
 * and to advance collection progress, firing the onCollection callbacks. The clan getters return
 * live PlayerStats data when this profile belongs to the current player, and OnDeserialized
 * rebuilds the typed products list from the raw dictionary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Linq;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Effects;
using Mellemex.Utils;
using Kiss.Stats;
using Kiss.Utils;
using Kiss.UI.PlayerProfileSettings;

namespace Kiss.Player
{
    [Serializable]
    [DataContract]
    public class Profile : ShortProfile
    {
        /// <summary>
        /// Gameplay code changes only the local part of this wrapper; the serializer sees it
        /// through tourPointsSerializing.
        /// </summary>
        public ServerSyncValue<ulong> tourPoints = new ServerSyncValue<ulong>();

        /// <summary>
        /// Exposes the wrapper to the serializer as a plain ulong under the "tourPoints" key; the
        /// getter returns the wrapper's value and the setter replaces the whole wrapper object
        /// instead of updating it.
        /// </summary>
        [DataMember(Name = "tourPoints")]
        private ulong tourPointsSerializing
        {
            get
            {
                return tourPoints.value;
            }

            set
            {
                tourPoints = new ServerSyncValue<ulong>(value);
            }
        }

        public ServerSyncValue<ulong> contestPoints = new ServerSyncValue<ulong>();

        /// <summary>
        /// Same bridge as tourPointsSerializing, for contestPoints under the "contest_points" key.
        /// </summary>
        [DataMember(Name = "contest_points")]
        private ulong contestPointsSerializing
        {
            get
            {
                return contestPoints.value;
            }

            set
            {
                contestPoints = new ServerSyncValue<ulong>(value);
            }
        }

        [DataMember]
        public string socialId;
        [DataMember(Name = "developer")]
        public bool isDeveloper;
        [DataMember(Name = "is_profile_confirmed")]
        public bool isProfileConfirmed;
        [DataMember]
        public string platform;

        [DataMember]
        public bool isAgeHidden;

        [DataMember]
        public bool isCityHidden;

        [DataMember]
        public long birthday;

        private ulong _kissesCount;
        /// <summary>
        /// The setter fires onKissesCountChanged on every assignment, even when the value does not
        /// change.
        /// </summary>
        [DataMember]
        public ulong kissesCount
        {
            get
            {
                return _kissesCount;
            }
            set
            {
                _kissesCount = value;
                if (onKissesCountChanged != null)
                    onKissesCountChanged();
            }
        }
        [DataMember]
        public ulong points;
        [DataMember]
        public List<Gift> gifts;
        [DataMember]
        public List<PushSetting> pushSettings;
        [DataMember]
        public List<Collection> collections;
        [DataMember(Name = "is_cup_show")]
        public bool isCupShow;
        [DataMember(Name = "league_level")]
        public uint leagueLevel;
        [DataMember(Name = "league_expire")]
        public uint leagueExpire;

        /// <summary>
        /// If this profile's userId matches the current player's profile in PlayerStats and a clan
        /// league exists, the getter returns the live league id; otherwise it returns the stored
        /// field. Because this is a DataMember, serializing the current player's profile writes the
        /// live value, and values set on it stay hidden while the live league exists.
        /// </summary>
        [DataMember(Name = "clan_league_id")]
        public uint clanLeagueId
        {
            get
            {
                var profileReadOnly = PlayerStats.readOnly.profile;
                if(profileReadOnly !=  null && userId == profileReadOnly.userId && PlayerStats.readOnly.clanLeague != null)
                {
                    return PlayerStats.readOnly.clanLeague.leagueId;
                }

                return _clanLeagueId;
            }

            set
            {
                _clanLeagueId = value;
            }
        }

        private uint _clanLeagueId;

        /// <summary>
        /// Same live-or-stored rule as clanLeagueId, returning the live league's timeLeft cast to
        /// uint.
        /// </summary>
        [DataMember(Name = "clan_league_expire")]
        public uint clanLeagueExpire
        {
            get
            {
                var profileReadOnly = PlayerStats.readOnly.profile;
                if (profileReadOnly != null && userId == profileReadOnly.userId && PlayerStats.readOnly.clanLeague != null)
                {
                    return (uint)PlayerStats.readOnly.clanLeague.timeLeft;
                }

                return _clanLeagueExpire;
            }

            set
            {
                _clanLeagueExpire = value;
            }
        }

        private uint _clanLeagueExpire;

        /// <summary>
        /// Same live-or-stored rule as clanLeagueId, returning the live league's score cast to
        /// uint.
        /// </summary>
        [DataMember(Name = "clan_scores")]
        public uint clanPointsTotal
        {
            get
            {
                var profileReadOnly = PlayerStats.readOnly.profile;
                if (profileReadOnly != null && userId == profileReadOnly.userId && PlayerStats.readOnly.clanLeague != null)
                {
                    return (uint)PlayerStats.readOnly.clanLeague.score;
                }

                return _clanPointsTotal;
            }

            set
            {
                _clanPointsTotal = value;
            }
        }

        private uint _clanPointsTotal;

        [DataMember]
        public List<LeagueCup> leagueCups;
        /// <summary>
        /// Typed list that the serializer skips; OnDeserialized fills it from _productsRaw.
        /// </summary>
        [IgnoreDataMember]
        public List<Products> products;
        /// <summary>
        /// Serialized under "products" as a map from the numeric ProductType, written as a string,
        /// to its count.
        /// </summary>
        [DataMember(Name = "products")]
        public Dictionary<string, ulong> _productsRaw;
        [DataMember]
        public uint profileChangingTime;
        [DataMember]
        public bool canReceiveFreeNewbieGift;
        [DataMember]
        public List<ulong> canReceiveFreeNewbieGiftFrom;
        [DataMember]
        public string country;
        [DataMember]
        public string city;
        [DataMember(Name = "clan_name")]
        public string clanName;
        [DataMember(Name = "clan_self_points")]
        public float clanPoints;

        /// <summary>
        /// Like kissesCount, the setter fires onGiftsCountChanged on every assignment, including
        /// the increment and decrement in AddGifts.
        /// </summary>
        [DataMember]
        public ulong giftsCount
        {
            get
            {
                return _giftsCount;
            }
            set
            {
                _giftsCount = value;
                if (onGiftsCountChanged != null)
                    onGiftsCountChanged();
            }
        }

        /// <summary>
        /// Callbacks run synchronously inside the mutating methods; a null field means no listener
        /// and is skipped.
        /// </summary>
        public Action<Collection, CollectionGift, Config.Collection> onCollectionChanged;
        public Action<Config.Collection> onCollectionCompleted;
        public Action onContestPointsChanged;
        public Action onGiftsCountChanged;
        public Action onKissesCountChanged;

        /// <summary>
        /// Typed read-only view obtained through the base class helper.
        /// </summary>
        public ProfileReadOnly readOnly
        {
            get { return GetSpecializedReadOnly<ProfileReadOnly>(); }
        }

        private ulong _tourPoints;
        private ulong _contestPoints;
        private ulong _giftsCount;

        public Profile() { }

        /// <summary>
        /// Builds new lists but fills them with the other profile's elements as they are, unlike
        /// the ProfileReadOnly overload, which passes each element through its copy constructor.
        /// The gifts, pushSettings, collections, leagueCups and products lists of other must be
        /// non-null, because AddRange throws on null.
        /// </summary>
        public Profile(Profile other)
            : base(other)
        {
            tourPoints = new ServerSyncValue<ulong>(other.tourPoints);
            contestPoints = new ServerSyncValue<ulong>(other.contestPoints);
            socialId = other.socialId;
            isDeveloper = other.isDeveloper;
            isProfileConfirmed = other.isProfileConfirmed;
            platform = other.platform;
            age = other.age;
            isAgeHidden = other.isAgeHidden;
            birthday = other.birthday;
            // Goes through the property setter, but a freshly built profile has no callbacks
            // attached yet, so nothing fires.
            kissesCount = other.kissesCount;
            points = other.points;
            isCupShow = other.isCupShow;
            leagueLevel = other.leagueLevel;
            leagueExpire = other.leagueExpire;
            giftsCount = other.giftsCount;
            profileChangingTime = other.profileChangingTime;
            city = other.city;
            country = other.country;
            isCityHidden = other.isCityHidden;

            gifts = new List<Gift>();
            gifts.AddRange(other.gifts);

            pushSettings = new List<PushSetting>();
            pushSettings.AddRange(other.pushSettings);

            collections = new List<Collection>();
            collections.AddRange(other.collections);

            leagueCups = new List<LeagueCup>();
            leagueCups.AddRange(other.leagueCups);

            products = new List<Products>();
            products.AddRange(other.products);
        }

        /// <summary>
        /// A null list in the source becomes an empty list here, and each element is rebuilt with
        /// its type's copy constructor.
        /// </summary>
        public Profile(ProfileReadOnly other)
            : base(other)
        {
            tourPoints = new ServerSyncValue<ulong>(other.tourPoints);
            contestPoints = new ServerSyncValue<ulong>(other.contestPoints);
            socialId = other.socialId;
            isDeveloper = other.isDeveloper;
            isProfileConfirmed = other.isProfileConfirmed;
            platform = other.platform;
            age = other.age;
            isAgeHidden = other.isAgeHidden;
            birthday = other.birthday;
            kissesCount = other.kissesCount;
            points = other.points;
            isCupShow = other.isCupShow;
            leagueLevel = other.leagueLevel;
            leagueExpire = other.leagueExpire;
            giftsCount = other.giftsCount;
            profileChangingTime = other.profileChangingTime;
            city = other.city;
            country = other.country;
            isCityHidden = other.isCityHidden;

            gifts = new List<Gift>();
            if (other.gifts != null)
                gifts.AddRange(other.gifts.Select((x => new Gift(x))));

            pushSettings = new List<PushSetting>();
            if (other.pushSettings != null)
                pushSettings.AddRange(other.pushSettings.Select((x => new PushSetting(x))));

            collections = new List<Collection>();
            if (other.collections != null)
                collections.AddRange(other.collections.Select((x => new Collection(x))));

            leagueCups = new List<LeagueCup>();
            if (other.leagueCups != null)
                leagueCups.AddRange(other.leagueCups.Select((x => new LeagueCup(x))));

            products = new List<Products>();
            if (other.products != null)
                products.AddRange(other.products.Select((x => new Products(x))));
        }

        //Add collections to profile and change the tourPoints on collection tour points.
        public RevertAction AddCollections(Config.Collection collection, uint amount)
        {
            //Collections in profile
            var playerCollection = collections.Find(x => x.id == collection.collectionId);

            // Creates the player's entry on first use and takes its reward from the config
            // collection.
            if (playerCollection == null)
            {
                playerCollection = new Collection
                {
                    id = collection.collectionId,
                    gifts = new List<CollectionGift>(),
                    reward = collection.reward
                };
                collections.Add(playerCollection);
            }

            //Sum of all gifts in collection to add it later to the global tour count
            int collectionPoints = collection.gifts.Sum(x => x.count * x.points);

            // The points come from the config collection: each gift's count times its points. For
            // example, gifts (count 2, points 10) and (count 1, points 5) give 25, so amount 3
            // raises count by 3 and tourPoints.local by 75.
            playerCollection.count += amount;
            tourPoints.local += (ulong)collectionPoints * amount;

            // Fires once per call, however large amount is.
            if (onCollectionCompleted != null)
                onCollectionCompleted(collection);

            //Revert and return actions
            var revert = new RevertAction(() =>
                {
                    // The revert subtracts the same captured amounts but keeps any entry that the
                    // call created.
                    playerCollection.count -= amount;
                    tourPoints.local -= (ulong)collectionPoints * amount;
                });
            return revert;
        }

        /// <summary>
        /// Raises the receiver's gift count, records the gift as newest, and credits contest or
        /// league points, or none for clan gifts. Points are gift.points × amount × a coefficient
        /// from the sales config, truncated by the cast to ulong. For example, points 10, amount 3
        /// and coefficient 1.5 give 45. The self-gift coefficient applies only when both this
        /// profile and the sender are the current player. statsProfile, when it is given and
        /// belongs to a different user, gets the same credit.
        /// </summary>
        public RevertAction AddGifts(Config.Gift gift, int amount, ulong senderId = 0, Profile statsProfile = null)
        {
            giftsCount += (uint)amount;
            if (gifts == null)
                gifts = new List<Gift>();

            var userGift = new Gift
            {
                giftId = gift.giftId,
                receiverId = userId,
                senderId = senderId
            };

            // Inserting at index 0 keeps the list ordered newest first.
            gifts.Insert(0, userGift);

            var selfGiftCoefficient = 1f;
            ulong point = 0;

            var profileReadOnly = PlayerStats.readOnly.profile;
            var salesConfig = SingletonMonoBehaviour<GameConfig>.instance.sales;

            if (gift.isContestGift)
            {
                selfGiftCoefficient = profileReadOnly != null && salesConfig != null && userId == profileReadOnly.userId && senderId == profileReadOnly.userId
                                      ? salesConfig.selfGiftsContestPointsCoefficient
                                      : salesConfig.giftsContestPointsCoefficient;

                point = (ulong)(gift.points * amount * selfGiftCoefficient);
                contestPoints.local += point;

                // The userId check stops a double credit when statsProfile is the same user as
                // this profile.
                if (statsProfile != null && statsProfile.userId != userId)
                    statsProfile.contestPoints.local += point;
            }
            else if(!gift.isClanGift)
            {
                selfGiftCoefficient = profileReadOnly != null && salesConfig != null && userId == profileReadOnly.userId && senderId == profileReadOnly.userId
                                      ? salesConfig.selfGiftsLeaguePointsCoefficient
                                      : salesConfig.giftsLeaguePointsCoefficient;
                point = (ulong)(gift.points * amount * selfGiftCoefficient);
                tourPoints.local += point;
                points += point;

                if (statsProfile != null && statsProfile.userId != userId)
                {
                    statsProfile.tourPoints.local += point;
                    statsProfile.points += point;
                }
            }

            // Both checks run for every gift type, after the points are applied.
            CheckHat(gift.giftId);
            CheckCollectionGift(gift.giftId, amount);

            // Clan gifts fall into the else branch, but their point stays 0, so only giftsCount
            // and the gift list change for them. The hat switch and collection progress made by
            // the two checks are not rolled back here.
            var revertAction = new RevertAction(() =>
            {
                if (gift.isContestGift)
                {
                    contestPoints.local -= point;

                    if (statsProfile != null && statsProfile.userId != userId)
                        statsProfile.contestPoints.local -= point;
                }
                else
                {
                    tourPoints.local -= point;
                    points -= point;

                    if (statsProfile != null && statsProfile.userId != userId)
                    {
                        statsProfile.tourPoints.local -= point;
                        statsProfile.points -= point;
                    }
                }

                giftsCount -= (uint)amount;
                gifts.Remove(userGift);
            }
            );

            return revertAction;
        }

        public RevertAction AddLeagueCup(uint leagueId, uint count = 1)
        {
            // Adds to an existing cup entry for the league, or creates one with the given count.
            var targetLeagueCup = leagueCups.Find(x => x.leagueId == leagueId);
            if (targetLeagueCup != null)
            {
                targetLeagueCup.count += count;
            }
            else
            {
                leagueCups.Add(new LeagueCup { count = count, leagueId = leagueId });
            }

            // At revert time the cup is looked up again by id, the count is reduced with a floor
            // of zero, and the entry is removed when it reaches zero. For example, 2 cups plus 1
            // reverts to 2, while a new entry of 1 reverts to 0 and is removed.
            var revertAction = new RevertAction(() =>
            {
                var c = leagueCups.Find(x => x.leagueId == leagueId);
                if (c != null)
                {
                    if (c.count >= count)
                    {
                        c.count -= count;
                    }
                    else
                    {
                        c.count = 0;
                    }

                    if (c.count == 0)
                    {
                        leagueCups.Remove(c);
                    }
                }
            }
            );

            return revertAction;
        }

        /// <summary>
        /// ResetTourPoints set tourPoints into 0.
        /// Return revert statement.
        /// </summary>
        public RevertAction ResetTourPoints()
        {
            // The revert restores exactly this captured value, which overwrites any changes made
            // between the reset and the revert.
            var cur = tourPoints.local;
            tourPoints.local = 0;
            
            return new RevertAction(() => tourPoints.local = cur);	
	}

        /// <summary>
        /// Returns the count of the first product of the given type, or 0 when the list is null,
        /// empty or has no match.
        /// </summary>
        public ulong GetProductsAmount(ProductType type)
        {
            if (products == null || products.Count == 0)
                return 0;

            var product = products.Find(x => x.type == type);
            if (product != null)
                return product.count;

            return 0;
        }

        /// <summary>
        /// leagueCups must be non-null here; a league with no entry counts as 0.
        /// </summary>
        public uint GetLeagueCupsCount(uint leagueId)
        {
            var cup = leagueCups.Find(x => x.leagueId == leagueId);
            if (cup != null)
                return cup.count;

            return 0;
        }

        /// <summary>
        /// Always replaces products, so a missing raw map leaves an empty list. Each key is parsed
        /// with Convert.ToInt32, which throws on a non-numeric key; for example, the entry "3": 5
        /// becomes a product of type (ProductType)3 with count 5.
        /// </summary>
        public override void OnDeserialized()
        {
            products = new List<Products>();
            if (_productsRaw != null)
            {
                foreach (var item in _productsRaw)
                {
                    products.Add(new Products
                    {
                        count = item.Value,
                        type = (ProductType)Convert.ToInt32(item.Key)
                    });
                }
            }
        }

        /// <summary>
        /// Copies the editable fields from the settings form; pushSettings takes the settings' list
        /// reference, so later changes to that list show up in the profile.
        /// </summary>
        public void UpdateWithSettings(ProfileSettingsData settings)
        {
            firstName = settings.firstName;
            gender = settings.gender;
            age = settings.age;
            birthday = settings.birthday;
            isAgeHidden = settings.isAgeHidden;
            pushSettings = settings.pushSettings;
            city = settings.city;
            country = settings.country;
            isCityHidden = settings.isCityHidden;
        }

        /// <summary>
        /// Equips a hat when the received gift is configured as one. Nothing happens when the gift
        /// config, the inventory or its hat items are absent.
        /// </summary>
        private void CheckHat(uint giftId)
        {
            if (SingletonMonoBehaviour<GameConfig>.instance.gifts == null)
            {
                return;
            }

            var giftConfig = SingletonMonoBehaviour<GameConfig>.instance.gifts.Find(giftId);
            var inventoryConfig = SingletonMonoBehaviour<GameConfig>.instance.inventory;

            if (giftConfig != null && giftConfig.isHat && inventoryConfig != null && inventoryConfig.hatsGroup != null 
                && inventoryConfig.hatsGroup.items != null && inventoryConfig.hatsGroup.items.Count > 0)
            {
                // The "-1" suffixed item id is tried first, then the plain id; for gift 42 this
                // looks up "42-1" and then "42".
                var item = inventoryConfig.hatsGroup.items.Find(x => x.id == (giftConfig.giftId + "-1"));
                if (item == null)
                {
                    item = inventoryConfig.hatsGroup.items.Find(x => x.id == (giftConfig.giftId.ToString()));
                }

                // A new hat replaces the active one unless the active hat is animated and the new
                // one is not.
                if (item != null && (!isAnimatedActiveHat || item.isAnimated))
                {
                    var expiredGood = new ExpiredGood(new Artifact(item));
                    SwitchActiveGood(expiredGood.readOnly);
                }
            }
        }

        /// <summary>
        /// Finds the config collection that contains the gift for this profile's gender, creating
        /// the player's entry and its gift slot as needed, then adds amount to that slot.
        /// </summary>
        private void CheckCollectionGift(uint giftId, int amount)
        {
            if (SingletonMonoBehaviour<GameConfig>.instance.collections == null)
            {
                return;
            }

            var collection = SingletonMonoBehaviour<GameConfig>.instance.collections.FindCollectionByGiftId(giftId, gender);
            if (collection != null)
            {
                var playerCollection = collections.Find(x => x.id == collection.collectionId);
                if (playerCollection == null)
                {
                    playerCollection = new Collection
                    {
                        id = collection.collectionId,
                        gifts = new List<CollectionGift>(),
                        reward = collection.reward
                    };
                    collections.Add(playerCollection);
                }
                if (playerCollection.gifts == null)
                {
                    playerCollection.gifts = new List<CollectionGift>();
                }

                var playerCollectionGift = playerCollection.gifts.Find(x => x.id == giftId);
                if (playerCollectionGift == null)
                {
                    playerCollectionGift = new CollectionGift { id = giftId };
                    playerCollection.gifts.Add(playerCollectionGift);
                }

                playerCollectionGift.count += amount;

                // Each pass checks that every required gift meets its count, then consumes one
                // full set, raises completed and count by one, and notifies. For example, with a
                // requirement of A×2 and B×1 and holdings A 4 and B 2, two passes complete the
                // collection twice and leave A 0 and B 0. The loop stops at the first pass where a
                // requirement is short.
                bool hasCollection = true;
                while (hasCollection)
                {
                    foreach (var cgift in collection.gifts)
                    {
                        var item = playerCollection.gifts.Find(x => x.id == cgift.giftId);
                        if (item == null || item.count < cgift.count)
                        {
                            hasCollection = false;
                        }
                    }

                    if (hasCollection)
                    {
                        foreach (var cgift in collection.gifts)
                        {
                            var item = playerCollection.gifts.Find(x => x.id == cgift.giftId);
                            if (item != null)
                            {
                                item.count -= cgift.count;
                            }
                        }
                        playerCollection.completed++;
                        playerCollection.count++;

                        if (onCollectionCompleted != null)
                            onCollectionCompleted(collection);
                    }
                }

                // Fires once after all completions, with the entry for the gift just received.
                if (onCollectionChanged != null)
                {
                    onCollectionChanged(playerCollection, playerCollectionGift, collection);
                }
            }
        }

    }
}
