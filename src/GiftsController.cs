/*
 * Lets the local player buy gifts and collection levels for other profiles, with optimistic
 * updates: each purchase is charged and applied to local state right away, then confirmed with the
 * backend, and a failed request undoes its local changes. Single gifts and remaining collection
 * gifts are not sent one at a time; they are merged into pooled entries that the GiftsPoolSender
 * coroutine sends one per configured delay. Collection level purchases, and the gifts bought by
 * TrySendAllCollections, skip the pool and start their own backend tasks at once.
 * SetupDependencies must be called before any send method, because the local updates and failure
 * notifications use the injected services.
 */
using Kiss.Basic;
using Kiss.Config;
using Kiss.InGameNotification;
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Utils;
using Newtonsoft.Json.Linq;
using Mellemex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Collection = Kiss.Config.Collection;
using Logger = Mellemex.Utils.Logger;
using Random = UnityEngine.Random;
using Gift = Kiss.Config.Gift;

namespace Kiss
{
    public class GiftsController
    {
        /// <summary>
        /// One purchased line item: a config gift, how many of it, and whether it is a free novice
        /// gift that costs no coins. Callbacks get it converted to Kiss.Basic.GiftPack, which holds
        /// only the gift id.
        /// </summary>
        public class GiftPack
        {
            public Gift gift;
            public uint count;
            public bool isNoviceFree;
        }

        /// <summary>
        /// Pending gifts for one set of receivers, waiting for GiftsPoolSender. onFailed is a
        /// multicast delegate that gathers the handlers of every merged purchase, and revertAction
        /// gathers every local change, so a single failed request undoes and reports all of them.
        /// </summary>
        public class PooledInfo
        {
            public List<Profile> profiles = new List<Profile>();
            public List<GiftPack> giftPacks = new List<GiftPack>();
            public Action<Profile, List<Kiss.Basic.GiftPack>> onFailed;
            public RevertAction revertAction = new RevertAction();

            /// <summary>
            /// Compares receiver sets by socialId without regard to order: [a, b] and [b, a] match.
            /// The counts must be equal, and each profile in profilesA must have a socialId that
            /// also appears in profilesB.
            /// </summary>
            public bool IsEqualProfiles(List<Profile> profilesA, List<Profile> profilesB)
            {
                if (profilesA.Count != profilesB.Count)
                {
                    return false;
                }

                foreach (var profile in profilesA)
                {
                    var existingProfile = profilesB.Find(x => x.socialId == profile.socialId);

                    if (existingProfile == null)
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Merges packs into giftPacks by the pair of gift id and isNoviceFree, so a paid and a
            /// free pack of one gift stay separate. With an existing paid gift 7 at count 2, adding
            /// a paid gift 7 at count 3 gives count 5. An unmatched pack is added as the same
            /// object, not a copy.
            /// </summary>
            public void AddGifts(List<GiftPack> newGifts)
            {
                foreach (var newGiftPack in newGifts)
                {
                    var existingGiftPack = giftPacks.Find(x => x.gift.giftId == newGiftPack.gift.giftId && x.isNoviceFree == newGiftPack.isNoviceFree);

                    if (existingGiftPack != null)
                    {
                        existingGiftPack.count += newGiftPack.count;
                    }
                    else
                    {
                        giftPacks.Add(newGiftPack);
                    }
                }
            }
        }

        /// <summary>
        /// Five- and six-argument callback delegates that this class's callbacks need;
        /// TrySendAllCollections uses the five-argument form for onFailed.
        /// </summary>
        public delegate void Action<F1, F2, F3, F4, F5>(F1 arg1, F2 arg2, F3 arg3, F4 arg4, F5 arg5);
        public delegate void Action<F1, F2, F3, F4, F5, F6>(F1 arg1, F2 arg2, F3 arg3, F4 arg4, F5 arg5, F6 arg6);

        private BackendConnection _backendConnection;
        private PlayerStats _playerStats;
        private IInGameNotificationController _inGameNotificationController;

        /// <summary>
        /// Holds the running pool sender coroutine. When it is non-null, the Try methods do not
        /// start a second one; GiftsPoolSender clears it when it stops.
        /// </summary>
        private Coroutine _giftsPoolSenderCoroutine;
        private List<PooledInfo> _pooledGiftsInfo = new List<PooledInfo>();

        /// <summary>
        /// When true, every request coroutine below waits 3 seconds and then fails with the error
        /// "test", which runs the revert and failure paths without contacting the server.
        /// </summary>
        public static bool testGiftsFail = false;

        public GiftsController()
        {
        }

        public void SetupDependencies(BackendConnection backendConnection, PlayerStats playerStats,
            InGameNotificationController inGameNotificationController)
        {
            _backendConnection = backendConnection;
            _playerStats = playerStats;
            _inGameNotificationController = inGameNotificationController;
        }

        /// <summary>
        /// Sends the same gift to every profile in the list. The cost is one pack's cost times the
        /// number of profiles, so 3 of a gift costing 10 sent to 2 profiles needs 60 coins. The
        /// balance check is skipped for tutorial or free gifts. Returns false when the gift is not
        /// in config or coins are short; otherwise returns true before the backend has answered,
        /// and a later failure comes only through onFailed.
        /// </summary>
        public bool TrySendGift(List<Profile> profiles, uint giftId, uint amount, bool isFreeGift,
            out uint requiredCoinsAmount,
            Action<Profile, uint> onWillBought = null, Action<Profile, uint> onBought = null,
            Action<Profile, List<Kiss.Basic.GiftPack>> onFailed = null, bool isTutorial = false)
        {
            var gift = GameConfig.instance.gifts.Find(giftId);

            if (gift == null)
            {
                Debug.LogError("Failed to send gift " + giftId + " - not found in config");
                requiredCoinsAmount = 0;

                return false;
            }

            var giftPacks = new List<GiftPack>
            {
                new GiftPack
                {
                    gift = gift,
                    count = amount,
                    isNoviceFree = isFreeGift
                }
            };

            // Counts every list entry, including null ones, even though the callbacks and the
            // request skip null profiles.
            requiredCoinsAmount = GetGiftsCost(giftPacks) * (uint) profiles.Count;

            if (PlayerStats.readOnly.money < requiredCoinsAmount && !isTutorial && !isFreeGift)
            {
                return false;
            }

            foreach (var profile in profiles)
            {
                if (profile != null && onWillBought != null)
                    onWillBought(profile, amount);
            }

            // Tutorial sends call only the callbacks: nothing is pooled, charged or sent.
            if (!isTutorial)
            {
                // PoolGifts also applies the gifts and the coin charge locally, so the state is
                // already updated when onBought runs.
                PoolGifts(profiles, giftPacks, onFailed);

                if (_giftsPoolSenderCoroutine == null)
                {
                    _giftsPoolSenderCoroutine = CoroutinesHost.StartCoroutine(GiftsPoolSender());
                }
            }

            foreach (var profile in profiles)
            {
                if (profile != null && onBought != null)
                    onBought(profile, amount);
            }

            return true;
        }

        /// <summary>
        /// Buys the gift that the collection picks for this profile's state. Unlike TrySendGift,
        /// the pack is never a novice free gift and has one receiver, so the balance check is
        /// skipped only in the tutorial. The purchase goes through the same pool as other gifts.
        /// </summary>
        public bool TrySendCollectionGift(Profile profile, Collection collection, uint amount,
            out uint requiredCoinsAmount,
            Action<Collection, Profile, uint, uint> onWillBought = null,
            Action<Collection, Profile, uint, uint> onBought = null,
            Action<Profile, List<Kiss.Basic.GiftPack>> onFailed = null, bool isTutorial = false)
        {
            var giftId = collection.GetGift(profile.readOnly).giftId;
            var gift = GameConfig.instance.gifts.Find(giftId);

            if (gift == null)
            {
                Debug.LogError("Failed to send gift " + giftId + " - not found in config");
                requiredCoinsAmount = 0;

                return false;
            }

            var giftPacks = new List<GiftPack>
            {
                new GiftPack
                {
                    gift = gift,
                    count = amount
                }
            };

            requiredCoinsAmount = GetGiftsCost(giftPacks);

            if (PlayerStats.readOnly.money < requiredCoinsAmount && !isTutorial)
            {
                return false;
            }

            if (onWillBought != null)
                onWillBought(collection, profile, giftId, amount);

            if (!isTutorial)
            {
                PoolGifts(new List<Profile> {profile}, giftPacks, onFailed);

                if (_giftsPoolSenderCoroutine == null)
                {
                    _giftsPoolSenderCoroutine = CoroutinesHost.StartCoroutine(GiftsPoolSender());
                }
            }

            if (onBought != null)
                onBought(collection, profile, giftId, amount);

            return true;
        }

        /// <summary>
        /// Buys every gift the profile still lacks to finish the current collection level, as
        /// counted by GetRemainingCollectionGiftsPacks. The profile may not own the collection yet,
        /// which makes playerCollection null so every gift counts in full. basicPacks is built
        /// before pooling so the callbacks see the counts of this purchase.
        /// </summary>
        public bool TrySendRemainingCollectionGifts(Profile profile, Collection collection,
            out uint requiredCoinsAmount,
            Action<Collection, Profile, List<Kiss.Basic.GiftPack>> onWillBought = null,
            Action<Collection, Profile, List<Kiss.Basic.GiftPack>> onBought = null,
            Action<Profile, List<Kiss.Basic.GiftPack>> onFailed = null, bool isTutorial = false)
        {
            var playerCollection = profile.collections.Find(x => x.id == collection.collectionId);

            var packs = GetRemainingCollectionGiftsPacks(collection, playerCollection, out requiredCoinsAmount);
            var basicPacks = packs
                .Select(x => new Kiss.Basic.GiftPack {giftId = x.gift.giftId, count = x.count, isNoviceFreeGift = x.isNoviceFree})
                .ToList();

            if (PlayerStats.readOnly.money < requiredCoinsAmount && !isTutorial)
            {
                return false;
            }

            if (onWillBought != null)
                onWillBought(collection, profile, basicPacks);

            if (!isTutorial)
            {
                PoolGifts(new List<Profile> {profile}, packs, onFailed);

                if (_giftsPoolSenderCoroutine == null)
                {
                    _giftsPoolSenderCoroutine = CoroutinesHost.StartCoroutine(GiftsPoolSender());
                }
            }

            if (onBought != null)
                onBought(collection, profile, basicPacks);

            return true;
        }

        /// <summary>
        /// Buys whole collection levels with a direct backend request instead of the pool. The
        /// price per level is the sum of cost times count over the collection's gifts: gifts of 10
        /// coins times 2 and 5 coins times 4 make 40 per level, so an amount of 3 costs 120.
        /// </summary>
        public bool TrySendCollections(Profile profile, Collection collection, int amount, out uint requiredCoinsAmount,
            Action<Collection, Profile, int> onWillBought = null,
            Action<Collection, Profile, int> onBought = null,
            Action<string, Collection, Profile, int> onFailed = null, bool isTutorial = false)
        {
            requiredCoinsAmount = (uint) (collection.gifts.Sum(x => x.cost * x.count) * amount);

            if (PlayerStats.readOnly.money < requiredCoinsAmount && !isTutorial)
            {
                return false;
            }

            if (onWillBought != null)
                onWillBought(collection, profile, amount);

            // Collections and coins change locally before the request. The combined revert
            // restores both if the request fails.
            var revertLocalCollections = profile.AddCollections(collection, (uint) amount);

            _playerStats.money.local -= requiredCoinsAmount;
            // The revert lambda captures this local copy, because a lambda in C# cannot capture an
            // out parameter.
            uint localRequiredCoinsAmount = requiredCoinsAmount;

            revertLocalCollections += new RevertAction(() => _playerStats.money.local += localRequiredCoinsAmount);

            if (!isTutorial)
            {
                var sendRequest = new FunctionalTaskWith3Parameters<Profile, Collection, int>(AddCollectionsRequest,
                    profile, collection, amount);
                sendRequest.onFailed += error =>
                {
                    _inGameNotificationController.notificationCreator.CreateNotification(
                        NotificationBuilder.CreateNotificationSetting()
                            .AddMessage(LocalizationData.instance.GetString("error_sending_gift",
                                "Can not send gift")).Build());
                    Debug.LogError("Failed to send add collections request: " + error);
                    revertLocalCollections.ApplyRevert();

                    if (onFailed != null)
                        onFailed(error, collection, profile, amount);
                };

                sendRequest.Start();
            }

            // onBought runs right after the request starts and does not wait for the server's
            // answer.
            if (onBought != null)
                onBought(collection, profile, amount);

            return true;
        }

        /// <summary>
        /// Completes the collection up to its top level: it buys the gifts still missing for the
        /// current level, plus full levels up to maxLevel - 1. With maxLevel 5 and a player count
        /// of 2 that is 2 levels, each priced at the collection's full gift cost, added to the cost
        /// of the missing gifts.
        /// </summary>
        public bool TrySendAllCollections(Profile profile, Collection collection, out uint requiredCoinsAmount,
            Action<Collection, Profile, List<Kiss.Basic.GiftPack>, int> onWillBought = null,
            Action<Collection, Profile, List<Kiss.Basic.GiftPack>, int> onBought = null,
            Action<string, Collection, Profile, List<Kiss.Basic.GiftPack>, int>
                onFailed = null, bool isTutorial = false)
        {
            var playerCollection = profile.collections.Find(x => x.id == collection.collectionId);
            // Without a player collection, no levels are subtracted, so all maxLevel - 1 levels
            // are bought.
            var requiredLevels = collection.maxLevel - 1;

            if (playerCollection != null)
            {
                requiredLevels -= (int) playerCollection.count;
            }

            // The out call below overwrites this value, and the level cost is then added to it.
            requiredCoinsAmount = 0;
            var packs = GetRemainingCollectionGiftsPacks(collection, playerCollection, out requiredCoinsAmount);
            var basicPacks = packs
                .Select(x => new Kiss.Basic.GiftPack {giftId = x.gift.giftId, count = x.count, isNoviceFreeGift = x.isNoviceFree})
                .ToList();

            uint levelsCoinsAmount = (uint) (requiredLevels * (collection.gifts.Sum(x => x.cost * x.count)));
            requiredCoinsAmount += levelsCoinsAmount;

            if (PlayerStats.readOnly.money < requiredCoinsAmount && !isTutorial)
            {
                return false;
            }

            if (onWillBought != null)
                onWillBought(collection, profile, basicPacks, requiredLevels);

            // AddLocalGifts charges for the gifts itself, so only the level cost is deducted
            // directly below.
            var revertLocalGifts = AddLocalGifts(profile, packs, isTutorial);
            var revertLocalCollections = profile.AddCollections(collection, (uint) requiredLevels);

            _playerStats.money.local -= levelsCoinsAmount;

            revertLocalCollections += new RevertAction(() => _playerStats.money.local += levelsCoinsAmount);

            // Gifts and levels go in two independent requests, each with its own revert. If both
            // fail, both halves are undone and onFailed runs twice.
            if (!isTutorial)
            {
                var sendRequest = new FunctionalTaskWith2Parameters<Profile, List<GiftPack>>(AddGiftsRequest, profile,
                    packs);

                sendRequest.onFailed += error =>
                {
                    _inGameNotificationController.notificationCreator.CreateNotification(
                        NotificationBuilder.CreateNotificationSetting()
                            .AddMessage(LocalizationData.instance.GetString("error_sending_gift",
                                "Can not send gift")).Build());
                    Debug.LogError("Failed to send add gifts request: " + error);
                    revertLocalGifts.ApplyRevert();

                    if (onFailed != null)
                        onFailed(error, collection, profile, basicPacks, requiredLevels);
                };

                var sendAddCollectionRequest = new FunctionalTaskWith3Parameters<Profile, Collection, int>(
                    AddCollectionsRequest,
                    profile, collection, requiredLevels);

                sendAddCollectionRequest.onFailed += error =>
                {
                    _inGameNotificationController.notificationCreator.CreateNotification(
                        NotificationBuilder.CreateNotificationSetting()
                            .AddMessage(LocalizationData.instance.GetString("error_sending_gift",
                                "Can not send gift")).Build());
                    Debug.LogError("Failed to send add collections request: " + error);
                    revertLocalCollections.ApplyRevert();

                    if (onFailed != null)
                        onFailed(error, collection, profile, basicPacks, requiredLevels);
                };

                sendRequest.Start();
                sendAddCollectionRequest.Start();
            }

            if (onBought != null)
                onBought(collection, profile, basicPacks, requiredLevels);

            return true;
        }

        /// <summary>
        /// Returns, for each gift in the collection, how many the player still lacks, and adds
        /// count times cost into cost. A gift needed 5 times, of which the player has 3, at 4 coins
        /// each gives a pack of 2 and adds 8. Gifts the player fully owns are left out, and none of
        /// the packs is a novice free gift.
        /// </summary>
        private List<GiftPack> GetRemainingCollectionGiftsPacks(Collection collection, Player.Collection playerCollection,
            out uint cost)
        {
            cost = 0;
            var result = new List<GiftPack>();

            foreach (var collectionGift in collection.gifts)
            {
                var playerGift = playerCollection != null ? playerCollection.FindGift(collectionGift.giftId) : null;
                var amount = (uint) collectionGift.count;

                if (playerGift != null)
                {
                    amount = (uint) (collectionGift.count - playerGift.count);
                }

                if (amount > 0)
                {
                    var gift = GameConfig.instance.gifts.Find(collectionGift.giftId);

                    var pack = new GiftPack
                    {
                        count = amount,
                        gift = gift
                    };

                    result.Add(pack);
                    cost += (uint) collectionGift.cost * amount;
                }
            }

            return result;
        }

        /// <summary>
        /// Adds up gift cost times count over all packs; packs of 10 × 3 and 25 × 1 cost 55. The
        /// sum is taken as long and cast to uint at the end.
        /// </summary>
        private uint GetGiftsCost(List<GiftPack> gifts)
        {
            return (uint) gifts.Sum(x => (long) (x.gift.cost * x.count));
        }

        /// <summary>
        /// Applies packs to one receiver and returns a single RevertAction that undoes all of it.
        /// Gifts go to the profile with the local player as sender. Clan gifts add league points,
        /// with the self coefficient when the receiver is the local player. Coins are deducted
        /// unless the pack is a novice free gift. In the tutorial, only the gifts are added.
        /// </summary>
        private RevertAction AddLocalGifts(Profile profile, List<GiftPack> gifts, bool isTutorial)
        {
            var result = new RevertAction();

            foreach (var gift in gifts)
            {
                result += profile.AddGifts(gift.gift, (int) gift.count, _playerStats.profile.userId,
                    _playerStats.profile);

                if (!isTutorial && gift.gift.isClanGift)
                {
                    var rewardPoints = 0.0f;

                    if (PlayerStats.readOnly.profile != null && profile.userId == PlayerStats.readOnly.profile.userId)
                    {
                        rewardPoints = gift.gift.selfClanPoints * GameConfig.instance.sales.selfGiftsClanLeaguePointsCoefficient;
                    }
                    else
                    {
                        rewardPoints = gift.gift.clanPoints * GameConfig.instance.sales.giftsClanLeaguePointsCoefficient;
                    }

                    _playerStats.clanLeague.score.local += rewardPoints;

                    // rewardPoints is captured by the lambda, so the revert subtracts exactly what
                    // was added even after the config coefficients change.
                    result += new RevertAction(() => _playerStats.clanLeague.score.local -= rewardPoints);
                }

                if (!gift.isNoviceFree && !isTutorial)
                {
                    ulong cost = gift.gift.cost * gift.count;
                    _playerStats.money.local -= cost;

                    result += new RevertAction(() => _playerStats.money.local += cost);
                }
            }

            return result;
        }

        /// <summary>
        /// Sends gifts to one receiver. The request's result is not read; SafeContinue carries a
        /// request failure into state, which the owning task's onFailed handlers react to.
        /// </summary>
        private IEnumerator AddGiftsRequest(ProgressState state, Profile profile, List<GiftPack> gifts)
        {
            if (testGiftsFail)
            {
                yield return new WaitForSeconds(3);
                state.error = "test";
                yield break;
            }

            var request = new SendGiftsRequest();
            var reciever = new GiftReceiver();

            reciever.receiverId = profile.userId;
            reciever.gifts.AddRange(gifts.Select(pack => new GiftGoodsPack
            {
                giftId = pack.gift.giftId,
                count = pack.count,
                isNoviceFreeGift = pack.isNoviceFree
            }));

            request.receivers.Add(reciever);

            // The second argument passed here is false; its meaning is defined by
            // ProgressWithResultState.
            var requestState = new ProgressWithResultState<JObject>(state, false);

            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync(requestState, request));
        }

        /// <summary>
        /// Batch form used by the pool sender: one request with a receiver for each non-null
        /// profile, and every receiver gets the same packs.
        /// </summary>
        private IEnumerator AddGiftsRequest(ProgressState state, List<Profile> profiles, List<GiftPack> gifts)
        {
            if (testGiftsFail)
            {
                yield return new WaitForSeconds(3);
                state.error = "test";
                yield break;
            }

            var request = new SendGiftsRequest();

            foreach (var profile in profiles)
            {
                if (profile == null) continue;

                var reciever = new GiftReceiver();

                reciever.receiverId = profile.userId;
                reciever.gifts.AddRange(gifts.Select(pack => new GiftGoodsPack
                {
                    giftId = pack.gift.giftId,
                    count = pack.count,
                    isNoviceFreeGift = pack.isNoviceFree
                }));

                request.receivers.Add(reciever);
            }

            var requestState = new ProgressWithResultState<JObject>(state, false);

            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync(requestState, request));
        }

        /// <summary>
        /// Asks the backend to add amount levels of the collection to the profile; failure handling
        /// belongs to the task that starts this coroutine.
        /// </summary>
        private IEnumerator AddCollectionsRequest(ProgressState state, Profile profile, Collection collection, int amount)
        {
            if (testGiftsFail)
            {
                yield return new WaitForSeconds(3);
                state.error = "test";
                yield break;
            }

            var requestParams = new AddCollectionRequest
            {
                userId = profile.userId,
                collectionId = collection.collectionId,
                count = amount
            };

            var requestState = new ProgressWithResultState<JObject>(state, false);

            yield return state.SafeContinue(_backendConnection.SendServerRequestAsync(requestState, requestParams));
        }

        /// <summary>
        /// Adds a purchase to the entry whose receivers match these profiles, or creates one. The
        /// entry keeps the first caller's list as its receivers. Local effects are applied for
        /// every receiver in that list, and their reverts are added to the entry, so a failed batch
        /// undoes each merged purchase.
        /// </summary>
        private void PoolGifts(List<Profile> profiles, List<GiftPack> giftPacks, Action<Profile, List<Kiss.Basic.GiftPack>> onFailed = null)
        {
            PooledInfo poolInfo = null;

            foreach (var info in _pooledGiftsInfo)
            {
                if (info.IsEqualProfiles(info.profiles, profiles))
                {
                    poolInfo = info;
                    break;
                }
            }

            if (poolInfo == null)
            {
                poolInfo = new PooledInfo {profiles = profiles};
                _pooledGiftsInfo.Add(poolInfo);
            }

            poolInfo.AddGifts(giftPacks);

            if (onFailed != null)
                poolInfo.onFailed += onFailed;

            foreach (var profile in poolInfo.profiles)
            {
                // Only the new packs are applied, not the merged totals, so gifts from earlier
                // merges are not added or charged twice.
                poolInfo.revertAction += AddLocalGifts(profile, giftPacks, false);
            }
        }

        /// <summary>
        /// Sends one pooled entry per pass, oldest first. Entries are removed as soon as their
        /// request starts, so gifts bought during the delay go into a new entry and are sent on a
        /// later pass. The coroutine clears its own handle and stops when the pool is empty after a
        /// delay.
        /// </summary>
        private IEnumerator GiftsPoolSender()
        {
            while (_pooledGiftsInfo.Count > 0)
            {
                var pooledInfo = _pooledGiftsInfo.First();

                var sendRequest = new FunctionalTaskWith2Parameters<List<Profile>, List<GiftPack>>(AddGiftsRequest,
                    pooledInfo.profiles,
                    pooledInfo.giftPacks);

                // The revert undoes every purchase merged into the entry. Each non-null receiver
                // then gets the merged totals as basic packs through the combined onFailed.
                sendRequest.onFailed += error =>
                {
                    _inGameNotificationController.notificationCreator.CreateNotification(
                        NotificationBuilder.CreateNotificationSetting()
                            .AddMessage(LocalizationData.instance.GetString("error_sending_gift",
                                "Can not send gift")).Build());
                    Debug.LogError("Failed to send add gifts request: " + error);
                    pooledInfo.revertAction.ApplyRevert();

                    foreach (var profile in pooledInfo.profiles)
                    {
                        if (profile == null)
                        {
                            continue;
                        }
                        var list = new List<Kiss.Basic.GiftPack>();
                        foreach (var giftPackItr in pooledInfo.giftPacks)
                        {
                            list.Add(new Kiss.Basic.GiftPack {count = giftPackItr.count, giftId = giftPackItr.gift.giftId, isNoviceFreeGift = giftPackItr.isNoviceFree});

                        }

                        if (pooledInfo.onFailed != null)
                            pooledInfo.onFailed(profile, list);
                    }
                };

                sendRequest.Start();

                _pooledGiftsInfo.Remove(pooledInfo);

                // While this wait runs, the handle is still set, so new purchases only add to the
                // pool and do not start a second sender.
                yield return new WaitForSeconds(GameConfig.instance.giftsPoolDelay);

                if (_pooledGiftsInfo.Count == 0)
                {
                    _giftsPoolSenderCoroutine = null;
                    yield break;
                }
            }
        }
    }
}
