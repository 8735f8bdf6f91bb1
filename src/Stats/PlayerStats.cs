/*
 * Holds the local player's session state (profile, money, VIP flags, leagues, clan league, tasks,
 * contacts, inventories and albums) as a singleton MonoBehaviour that other code reads through a
 * read-only view. SetupDependencies has to run before anything that talks to the server, because
 * it stores the backend connection and controllers and passes them to the sub-objects. Reset
 * rebuilds most sub-objects and re-wires them from those stored references. Load fills the profile
 * from JSON, the Load* coroutines fetch contest, inventory, effects and league stars, and
 * UpdateState applies status responses. Awake subscribes to backend push events that adjust the
 * profile and inventories.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Kiss.ActionItems;
using Kiss.Artifacts;
using Kiss.Basic;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Player;
using Kiss.UI.Leagues;
using Kiss.Utils;
using Mellemex.Utils;
using Mellemex.Socnet;
using UnityEngine;
using Extensions = Kiss.Utils.Extensions;
using Events = Kiss.Network.Events;

namespace Kiss.Stats
{
    public class PlayerStats : ReadOnlySingletonMonoBehaviour<PlayerStats, PlayerStatsReadOnly>
    {
        /// <summary>
        /// Raised by UpdateState only when the server's guest count differs from the previous
        /// value, with the new count widened to ulong.
        /// </summary>
        public event Action<ulong> onGuestCountChanged;
        /// <summary>
        /// Raised by UpdateState only when vipFinishTime changes; the VIP timers below clear isVip
        /// without raising it.
        /// </summary>
        public event Action onVipTimeChanged;
        /// <summary>
        /// Raised by AddProduct with the new total for every product type except Coins;
        /// SubstractProduct and the revert actions do not raise it.
        /// </summary>
        public event Action<ProductType, ulong> onProductChanged;
        public event Action<bool> onMuteSoundSettingsChanged;
        /// <summary>
        /// Raised only by the server StarsUpdate push; LoadLeagueStars replaces leagueStars
        /// silently.
        /// </summary>
        public event Action onStarsUpdated;

        public bool isLeaguesCached
        {
            // True after CacheLeagues, until Reset or Awake sets leaguesStats back to null.
            get { return leaguesStats != null; }
        }

        public bool isClanCached
        {
            // Awake sets clan to null, and nothing in this class assigns it.
            get { return clan != null; }
        }

        public Profile profile;
        public bool isNewPlayer;
        public int roomId;
        
        public uint guestCount;
        /// <summary>
        /// Stored by SetupDependencies; the Load* coroutines and the Activate/Deactivate methods
        /// call through it, so they need SetupDependencies to have run first.
        /// </summary>
        private BackendConnection _backendConnection;
        public RoomStatus state;
        public int totalUnreadedMessageCount;
        public int totalUnreadedMessageCountWard;
        public bool isVip;
        public bool isSuperVip;
        public ulong vipFinishTime;
        public ulong superVipFinishTime;
        public ulong leftTimeForFreeSpin = 0;
        public List<string> adPointsAvailable = new List<string>();
        public ShortProfile friendToJoin;
        public bool needShowDialogsIcon;

        /// <summary>
        /// Keeps a local and a remote side: UpdateState writes remote from server status, and
        /// AddProduct writes local for coins.
        /// </summary>
        public ServerSyncValue<ulong> money = new ServerSyncValue<ulong>();
        /// <summary>
        /// Stays at the Unix epoch until Load sets it from the current UTC time or from the value
        /// stored in PlayerPrefs.
        /// </summary>
        public DateTime registeredTime = new DateTime(1970, 1, 1);
        public LeaguesStats leaguesStats;
        public Tasks tasks = new Tasks();
        public Contacts contacts = new Contacts();
        public BlackList blackList = new BlackList();
        public Guests guests = new Guests();
        public Dialogs dialogs = new Dialogs();

        public League league = new League();
        public Kiss.Leagues.StarsState leagueStars = new Kiss.Leagues.StarsState();
        public ClanLeagueData clanLeague = new ClanLeagueData();

        public Clans.ClanData clan;
        public Kiss.Albums.StickersBoosters stickersBoosters;
        public bool coinsBonusSaleEnabled = true;

        public ContestStats contestStats = new ContestStats();

        public EffectsInventory effectsInventory = new EffectsInventory();
        public Inventory inventory = new Inventory();

        public AlbumsStats albums = new AlbumsStats();

        public Kiss.Config.UserInfo userInfo = new Config.UserInfo();
        /// <summary>
        /// Set to the local clock on both Reset and Load.
        /// </summary>
        public DateTime referenceTime;

        private ClansController _clansController;
        private DailyTaskController _dailyTaskController;

        public void SetupDependencies(BackendConnection backendConnection, ClansController clansController,
            DailyTaskController dailyTaskController)
        {
            _backendConnection = backendConnection;
            _clansController = clansController;
            _dailyTaskController = dailyTaskController;
            // Each sub-object gets its server access here. Reset repeats these calls because it
            // creates new instances that would otherwise have none.
            tasks.SetupDependencies(_backendConnection, _dailyTaskController);
            contacts.SetupDependencies(_backendConnection);
            blackList.SetupDependencies(_backendConnection);
            league.SetupDependencies(_backendConnection, this);
            clanLeague.SetupDependencies(_backendConnection, this);
            albums.SetupDependencies(_backendConnection);

            // Clan subscriptions are made only here and not in Reset, so they carry over across
            // Reset; they let clan changes reload the clan league state.
            _clansController.onUserJoinReceived += OnUserJoinedToClan;
            _clansController.onUserCreatedClan += OnUserCreatedClan;
            _clansController.onClanUserExitReceived += OnUserLeftClan;
        }

        /// <summary>
        /// Returns the session to a signed-out state. contacts, blackList, guests and dialogs are
        /// reset in place, while inventory, league, tasks and the other sub-objects are replaced by
        /// new instances. albums is kept and only re-wired.
        /// </summary>
        public void Reset()
        {
            referenceTime = DateTime.Now;

            profile = new Profile();
            roomId = 0;
            money = new ServerSyncValue<ulong>(0);
            guestCount = 0;
            state = RoomStatus.ROOM_STATUS_NONE;
            totalUnreadedMessageCount = 0;
            totalUnreadedMessageCountWard = 0;
            isVip = false;
            isSuperVip = false;
            vipFinishTime = 0;
            adPointsAvailable = new List<string>();

            contacts.Reset();
            blackList.Reset();
            guests.Reset();

            dialogs.Reset();

            // Clears the league cache, so isLeaguesCached reads false until CacheLeagues runs
            // again.
            leaguesStats = null;

            inventory = new Inventory();
            effectsInventory = new EffectsInventory();

            league = new League();

            leagueStars = new StarsState();

            clanLeague = new ClanLeagueData();
            tasks = new Tasks();

            contestStats = new ContestStats();

            stickersBoosters = null;

            userInfo = new Kiss.Config.UserInfo();

            // The fresh league, clanLeague and tasks objects need the connection stored by
            // SetupDependencies. The surviving contacts, blackList and albums are wired again with
            // the same references.
            league.SetupDependencies(_backendConnection, this);
            clanLeague.SetupDependencies(_backendConnection, this);
            tasks.SetupDependencies(_backendConnection, _dailyTaskController);
            contacts.SetupDependencies(_backendConnection);
            blackList.SetupDependencies(_backendConnection);
            albums.SetupDependencies(_backendConnection);
        }

        /// <summary>
        /// Copies room, unread counts, server money, guest count and VIP data from a status
        /// response, and raises events only for values that changed. Example: guestCount 3 and
        /// stats.guestCount 5 raise onGuestCountChanged(5); a second response with 5 raises
        /// nothing.
        /// </summary>
        public void UpdateState(ServerResponseUserStatus stats)
        {
            roomId = stats.roomId;
            state = stats.state;

            totalUnreadedMessageCount = stats.totalUnreadedMessageCount;
            totalUnreadedMessageCountWard = stats.totalUnreadedMessageCountWard;

            // Only the remote side is written, so local coin additions from AddProduct are kept
            // apart from the server figure.
            money.remote = stats.money;

            // The old count is captured before the overwrite so the change can be detected.
            var guests = guestCount;
            guestCount = stats.guestCount;
            if (guestCount != guests)
            {
                if (onGuestCountChanged != null)
                    onGuestCountChanged((ulong)guestCount);
            }

            // The old finish time is captured before UpdateVipState replaces it.
            var vip = vipFinishTime;

            UpdateVipState(stats);

            if (vipFinishTime != vip)
            {
                if (onVipTimeChanged != null)
                    onVipTimeChanged();
            }
        }

        /// <summary>
        /// Overwrites the identity fields of the current profile with social-network data. Load
        /// replaces the profile object, so this only sticks if called after Load.
        /// </summary>
        public void InjectSocialUserData(ulong userId, Mellemex.Socnet.MeUser socnetUser)
        {

            profile.firstName = socnetUser.name;
            profile.userId = userId;
            profile.photo = new UserPhoto(socnetUser.avatarUrl);
            profile.socialId = socnetUser.socialId;
            profile.gender = socnetUser.sex;
            profile.age = socnetUser.age;
        }

        /// <summary>
        /// Builds a new Profile from JSON, then runs its OnDeserialized step. The kiss and
        /// collection handlers are attached to this new object because handlers on the previous
        /// profile do not carry over.
        /// </summary>
        public void Load(JToken data)
        {
            referenceTime = DateTime.Now;
            profile = new Profile();
            data.Populate(profile);
            profile.OnDeserialized();
            profile.onCollectionCompleted += OnProfileCollectionCompleted;
            profile.onKissesCountChanged += UpdateLeagueStatusAfterKiss;

            // black_list is optional; when the key is absent, blackList keeps its current ids.
            if (data["black_list"] != null)
                blackList.usersIds = data["black_list"].ToObject<List<ulong>>();

            // isNewPlayer has to be set before Load. A new player records the current UTC time and
            // persists it. A returning player gets the stored value back. If the key is missing or
            // unparsable, registeredTime keeps its previous value.
            if (isNewPlayer)
            {
                registeredTime = DateTime.UtcNow;
                // Written with ToString and read back with TryParse, both of which use the current
                // culture.
                PlayerPrefs.SetString(PlayerPrefsKeys.registeredTime, registeredTime.ToString());
            }
            else if (PlayerPrefs.HasKey(PlayerPrefsKeys.registeredTime))
            {
                DateTime storedTime;
                if (DateTime.TryParse(PlayerPrefs.GetString(PlayerPrefsKeys.registeredTime), out storedTime))
                    registeredTime = storedTime;
            }
        }

        /// <summary>
        /// Gives the request 0.9 of the progress and replaces contestStats only on success; on
        /// failure the previous contest stats stay.
        /// </summary>
        public IEnumerator LoadContest(ProgressState state)
        {
            var requestState = state.SeparateSubProgressWithResult<JObject>(0.9f);
            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<ContestGetRequest, JObject>(requestState, new ContestGetRequest()));

            if (requestState.isSuccess)
            {
                contestStats = requestState.result.ToObject<ContestStats>();
            }

            requestState.Complete();
        }

        /// <summary>
        /// On success, builds a new Inventory from the server response and the new-items config
        /// stored in PlayerPrefs. If the request fails, the existing inventory is kept.
        /// </summary>
        public IEnumerator LoadInventory(ProgressState state)
        {
            var requestState = state.SeparateSubProgressWithResult<JObject>(0.9f);
            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<InventoryBagsRequest, JObject>(requestState, new InventoryBagsRequest()));

            if (requestState.isSuccess)
            {
                var jitemsConfig = PlayerPrefs.GetString(PlayerPrefsKeys.newItemsConfigJson, string.Empty);
                // Falls back to a fresh NewItemsConfig whenever deserialization gives null.
                var itemsConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<NewItemsConfig>(jitemsConfig) ?? new NewItemsConfig();

                inventory = new Inventory(requestState.result, itemsConfig);
            }

            state.Complete();
        }

        /// <summary>
        /// Returns at once without a request when effects are disabled in GameConfig. Otherwise it
        /// works like LoadInventory, using the effects request and the effect-items config key.
        /// </summary>
        public IEnumerator LoadEffectsInventory(ProgressState state)
        {
            if (!GameConfig.instance.effectsEnabled)
                yield break;

            var requestState = state.SeparateSubProgressWithResult<JObject>(0.9f);
            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<InventoryEffectsRequest, JObject>(requestState, new InventoryEffectsRequest()));

            if (requestState.isSuccess)
            {
                var jitemsConfig = PlayerPrefs.GetString(PlayerPrefsKeys.newEffectItemsConfigJson, string.Empty);
                var itemsConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<NewEffectItemsConfig>(jitemsConfig) ?? new NewEffectItemsConfig();

                effectsInventory = new EffectsInventory(requestState.result, itemsConfig);
            }

            state.Complete();
        }

        /// <summary>
        /// The request takes the whole progress. On success, the stars feature is enabled only if
        /// the response carries a non-null state. On failure, the feature is disabled and
        /// leagueStars keeps its old value.
        /// </summary>
        public IEnumerator LoadLeagueStars(ProgressState state)
        {
            var requestState = state.SubProgressWithResult<Network.GetLeagueStarsStateResponse>(1f);
            yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<Network.GetLeagueStarsStateRequest, Network.GetLeagueStarsStateResponse>(requestState, new Network.GetLeagueStarsStateRequest()));
            if (requestState.isSuccess)
            {
                leagueStars = requestState.result.state;
                GameConfig.instance.leagueStarsEnabled = leagueStars != null;
            }
            else
            {
                GameConfig.instance.leagueStarsEnabled = false;
            }
            state.Complete();
        }

        /// <summary>
        /// Stores a league group and top list so screens can reuse them; isLeaguesCached reports
        /// it.
        /// </summary>
        public void CacheLeagues(List<LeagueSubgroup> leagueGroup, List<LeagueUser> leagueTop)
        {
            leaguesStats = new LeaguesStats
            {
                leagueGroup = leagueGroup,
                leagueTop = leagueTop
            };
        }

        /// <summary>
        /// Starts league.UpdateLeagueStatus as a FunctionalTask and returns without waiting for it.
        /// </summary>
        public void UpdateLeagueStatus()
        {
            var task = new FunctionalTask(league.UpdateLeagueStatus);
            task.Start();
        }

        /// <summary>
        /// Adds to one product and returns a RevertAction that undoes exactly that addition. Coins
        /// change money.local only and raise no event. Other types raise onProductChanged with the
        /// new total. Example: an entry of type X with count 2 becomes 5 after AddProduct(X, 3),
        /// raising (X, 5); running the revert brings it back to 2.
        /// </summary>
        public RevertAction AddProduct(ProductType type, ulong amount)
        {
            if (type == ProductType.Coins)
            {
                money.local += amount;
                return new RevertAction(() => { money.local -= amount; });
            }
            else if (type == ProductType.LeaguePoints)
            {
                profile.points += amount;
                if (onProductChanged != null)
                    onProductChanged(type, profile.points);
                return new RevertAction(() => { profile.points -= amount; });
            }
            else if (type == ProductType.ClanPoints)
            {
                profile.clanPoints += amount;
                if (onProductChanged != null)
                    onProductChanged(type, (ulong)profile.clanPoints);
                return new RevertAction(() => { profile.clanPoints -= amount; });
            }
            else if (type == ProductType.ContestPoints)
            {
                profile.contestPoints.local += amount;
                if (onProductChanged != null)
                    onProductChanged(type, profile.contestPoints.local);
                return new RevertAction(() => { profile.contestPoints.local -= amount; });
            }
            else
            {
                // Every remaining type lives in profile.products. A missing entry is created with
                // the given amount.
                var prod = profile.products.Find(x => x.type == type);
                if (prod != null)
                {
                    prod.count += (uint)amount;
                    if (onProductChanged != null)
                        onProductChanged(type, prod.count);
                }
                else
                {
                    prod = new Products { type = type, count = amount };
                    profile.products.Add(prod);
                    if (onProductChanged != null)
                        onProductChanged(type, amount);
                }
                // The revert subtracts from the captured entry. An entry created above therefore
                // stays in the list with count 0 after the revert.
                return new RevertAction(() =>
                {
                    prod.count -= (uint)amount;
                });
            }
        }

        /// <summary>
        /// Only works on entries in profile.products. It succeeds when the entry exists and holds
        /// at least amount. Example: count 5 with amount 5 gives 0 and true; amount 6 returns false
        /// and changes nothing. On failure revert is a default RevertAction.
        /// </summary>
        public bool SubstractProduct(ProductType type, ulong amount, out RevertAction revert)
        {
            var prod = profile.products.Find(x => x.type == type);
            if (prod != null && prod.count >= amount)
            {
                prod.count -= (uint)amount;
                revert = new RevertAction(() => { prod.count += (uint)amount; });
                return true;
            }
            else
            {
                revert = new RevertAction();
                return false;
            }
        }

        /// <summary>
        /// Ignores a null prize set. Products go through AddProduct, whose revert actions are
        /// discarded, and goods are added as estimated goods.
        /// </summary>
        public void AddPrizesBasic(PrizesBasic prizes)
        {
            if (prizes == null)
                return;

            if (prizes.products != null)
            {
                foreach (var prod in prizes.products)
                {
                    AddProduct(prod.id, prod.count);
                }
            }

            if (prizes.goods != null)
            {
                foreach (var prize in prizes.goods)
                    inventory.AddEstimatedGood(prize);
            }
        }

        /// <summary>
        /// Adds products and goods like AddPrizesBasic, then effects. The effects block is entered
        /// only when roomEnterEffects is non-null.
        /// </summary>
        public void AddPrizes(Prizes prizes)
        {
            if (prizes == null)
                return;

            if (prizes.products != null)
            {
                foreach (var prod in prizes.products)
                {
                    AddProduct(prod.productId, prod.count);
                }
            }

            if (prizes.goods != null)
            {
                foreach (var prize in prizes.goods)
                    inventory.AddEstimatedGood(prize);
            }

            if (prizes.effects != null && prizes.effects.roomEnterEffects != null)
            {
                foreach (var prize in prizes.effects.roomEnterEffects)
                    effectsInventory.AddEffect(new EffectInventoryItem(prize));

                foreach (var prize in prizes.effects.roomExitEffects)
                    effectsInventory.AddEffect(new EffectInventoryItem(prize));

                foreach (var prize in prizes.effects.moveToCenterEffects)
                    effectsInventory.AddEffect(new EffectInventoryItem(prize));
            }
        }
                
        /// <summary>
        /// Applies the shared prize fields through AddPrizes, then collection gifts, then every
        /// good as an expired good.
        /// </summary>
        public void AddContestPrizes(ContestPrizes prizes)
        {
            AddPrizes(prizes);
            if (prizes.collectionGifts != null)
            {
                foreach (var prize in prizes.collectionGifts)
                {
                    // Gift ids are resolved against the config; unknown ids are logged and
                    // skipped, so the remaining gifts are still added.
                    var gift = GameConfig.instance.gifts.Find(prize.giftId);
                    if (gift == null)
                    {
                        Debug.LogError("Cant add contest prizes gift: " + prize.giftId + " - not found in config");
                        continue;
                    }
                    profile.AddGifts(gift, (int)prize.count, 0, null);
                }
            }

            var goods = prizes.GetAllGoods();
            if (goods != null)
            {
                foreach (var prize in goods)
                    inventory.AddExpiredGood(prize);
            }
        }
        
        /// <summary>
        /// Sends the activation request without waiting for the result, then switches the profile's
        /// active good at once. The UI therefore changes before the server answers, and the
        /// request's outcome is not checked.
        /// </summary>
        public void ActivateFrame(ExpiredGoodReadOnly good)
        {
            _backendConnection.SendServerRequestAsync<ActivateFrameReqeust, JObject>(new ActivateFrameReqeust
            {
                id = good.id,
                level = good.level
            });
            profile.SwitchActiveGood(good);
        }

        public void ActivateHat(ExpiredGoodReadOnly good)
        {
            _backendConnection.SendServerRequestAsync<ActivateHatReqeust, JObject>(new ActivateHatReqeust
            {
                id = good.id
            });
            profile.SwitchActiveGood(good);
        }

        public void ActivateIcon(ExpiredGoodReadOnly good)
        {
            _backendConnection.SendServerRequestAsync<ActivateIconReqeust, JObject>(new ActivateIconReqeust
            {
                id = good.id
            });
            profile.SwitchActiveGood(good);
        }

        /// <summary>
        /// Same pattern as the goods: the request carries the effect id and its type string, and
        /// the profile switches immediately.
        /// </summary>
        public void ActivateEffect(EffectItemReadOnly effect)
        {
            _backendConnection.SendServerRequestAsync<ActivateEffectRequest, JObject>(new ActivateEffectRequest
            {
                effectId = effect.effectId,
                effectType = effect.GetTypeString()
            });
            profile.SwitchActiveEffect(effect);
        }

        public void EquipActionItem(ActionItemReadOnly item)
        {
        }

        public void DisarmActionItem(ActionItemReadOnly item)
        {
        }

        /// <summary>
        /// Sends the request and clears the hat slot locally without waiting for a reply.
        /// </summary>
        public void DeactivateHat()
        {
            _backendConnection.SendServerRequestAsync<DeactivateHatReqeust, JObject>(new DeactivateHatReqeust());
            profile.DeactivateGood(Artifact.Type.Hats);
        }

        public void DeactivateIcon()
        {
            _backendConnection.SendServerRequestAsync<DeactivateIconReqeust, JObject>(new DeactivateIconReqeust());
            profile.DeactivateGood(Artifact.Type.Icons);
        }

        /// <summary>
        /// Applies activations only for this player's user id; other users' activations are
        /// ignored.
        /// </summary>
        public void OnInventoryActivated(ulong userId, ExpiredGood good)
        {
            if (userId == profile.userId)
                profile.SwitchActiveGood(good.readOnly);
        }

        public void OnInventoryDeactivated(ulong userId, Artifact.Type type)
        {
            if (userId == profile.userId)
                profile.DeactivateGood(type);
        }

        /// <summary>
        /// Persists the setting as 1 or 0 under isSoundOff, so true means sound is muted, then
        /// notifies listeners.
        /// </summary>
        public void UpdateMuteSoundsSetting(bool state)
        {
            PlayerPrefs.SetInt(PlayerPrefsKeys.isSoundOff, state ? 1 : 0);
            if (onMuteSoundSettingsChanged != null)
                onMuteSoundSettingsChanged(state);
        }

        /// <summary>
        /// Clears the cached league and clan data and the profile's action state. Then it registers
        /// the handlers for backend push events that keep this state current.
        /// </summary>
        private void Awake()
        {
            base.Awake();

            profile.actionState = null;

            leaguesStats = null;
            clan = null;

            BackendConnection.AddEventsListener<Events.GiftsReceived>(OnGiftsReceived);
            BackendConnection.AddEventsListener<Events.InventoryActivated>(OnPlayerInventoryActivated);
            BackendConnection.AddEventsListener<Events.InventoryDeactivated>(OnPlayerInventoryDeactivated);
            BackendConnection.AddEventsListener<Events.TaskProgress>(OnTaskProgressChanged);
            BackendConnection.AddEventsListener<ContestPoints>(OnContestPointsChanged);
            BackendConnection.AddEventsListener<Events.RoomUpdateLeaguePoints>(OnTourPointsChanged);
            BackendConnection.AddEventsListener<Events.LeagueReward>(OnLeagueChanged);
            BackendConnection.AddEventsListener<Events.PrizesReceived>(OnPrizesReceived);
            BackendConnection.AddEventsListener<Events.InventoryReceived>(OnInventoryReceived);
            BackendConnection.AddEventsListener<Events.AdPointsUpdate>(OnAdPointsUpdate);
            BackendConnection.AddEventsListener<ClanPointsUpdated>(OnClanPointsUpdate);
            BackendConnection.AddEventsListener<Events.StarsUpdate>(OnLeagueStarsUpdated);
        }

        /// <summary>
        /// Runs only when the kiss count equals the threshold exactly. Example: with a minimum of
        /// 10, reaching 10 triggers a league status update, and 11 does not.
        /// </summary>
        void UpdateLeagueStatusAfterKiss()
        {
            var minKissesForLeagues = GameConfig.instance.minKissesForLeagues;
            if (profile.kissesCount != minKissesForLeagues)
                return;

            UpdateLeagueStatus();
        }
        
        void OnClanPointsUpdate(ClanPointsUpdated data)
        {
            // Only the server side of the clan league score is updated.
            clanLeague.score.remote = data.points;
        }

        void OnLeagueChanged(Events.LeagueReward leagueRewardData)
        {
            league.Populate(leagueRewardData.leagueData);
        }

        /// <summary>
        /// A null state from the server turns the stars feature off; listeners are notified in
        /// either case.
        /// </summary>
        void OnLeagueStarsUpdated(Events.StarsUpdate data)
        {
            leagueStars = data.state;
            GameConfig.instance.leagueStarsEnabled = leagueStars != null;
            if (onStarsUpdated != null)
                onStarsUpdated();
        }

        /// <summary>
        /// Takes the player's count for the completed collection, or 0 if the profile has no entry
        /// for it. It adds the reward to the inventory and equips it at once.
        /// </summary>
        protected void OnProfileCollectionCompleted(Config.Collection collection)
        {
            var profileCollection = profile.collections.Find(x => x.id == collection.collectionId);
            var count = profileCollection != null ? profileCollection.count : 0;
            
            inventory.AddEstimatedGood(collection.reward);
            profile.SwitchActiveGood(new ExpiredGood(collection.reward, count).readOnly);
        }

        /// <summary>
        /// Looks only at the receiver entry matching this player. Gift packs that carry goods are
        /// added to the inventory as expired goods.
        /// </summary>
        private void OnGiftsReceived(Events.GiftsReceived giftsPacket)
        {
            var giftReceiver = giftsPacket.receivers.Find(receiver => receiver.receiverId == profile.userId);
            if (giftReceiver == null)
                return;

            var receivedGoodsPacks = giftReceiver.gifts.FindAll(pack => pack.goods != null);
            if (receivedGoodsPacks == null)
                return;

            foreach (var goodsPack in receivedGoodsPacks)
            {
                inventory.AddExpiredGood(goodsPack.goods);
            }
        }

        private void OnPrizesReceived(Events.PrizesReceived prizes)
        {
            if (prizes.products != null)
            {
                foreach (var product in prizes.products)
                    AddProduct(product.type, product.count);
            }

            if (prizes.goods != null)
            {
                foreach (var good in prizes.goods)
                    inventory.AddExpiredGood(good);
            }

            if (prizes.gifts != null)
            {
                foreach (var giftPack in prizes.gifts)
                {
                    var gift = GameConfig.instance.gifts.Find(giftPack.giftId);
                    if (gift == null)
                    {
                        Debug.LogError("Cant add received prizes gift: " + giftPack.giftId + " - not found in config");
                        continue;
                    }
                    profile.AddGifts(gift, (int)giftPack.count, 0, null);
                }
            }
        }

        /// <summary>
        /// Maps singular or plural type strings to an artifact type, and any other string stays
        /// Frames. Example: "hats" gives Hats, and an unknown type gives Frames.
        /// </summary>
        private void OnInventoryReceived(Events.InventoryReceived data)
        {
            var type = Artifact.Type.Frames;
            if (data.item.type == "frame" || data.item.type == "frames")
                type = Artifact.Type.Frames;
            if (data.item.type == "hat" || data.item.type == "hats")
                type = Artifact.Type.Hats;
            if (data.item.type == "icon" || data.item.type == "icons")
                type = Artifact.Type.Icons;
            inventory.AddExpiredGood(new ExpiredGood(new Artifact { id = data.item.id, type = type }));
        }

        private void OnPlayerInventoryActivated(Events.InventoryActivated packet)
        {
            if (packet.userId == profile.userId)
                profile.SwitchActiveGood(packet.goods.readOnly);
        }

        private void OnPlayerInventoryDeactivated(Events.InventoryDeactivated packet)
        {
            if (packet.userId == profile.userId)
                profile.DeactivateGood(packet.type);
        }

        /// <summary>
        /// Passes the task id, subtasks and finished flag to tasks after logging the first
        /// subtask's progress.
        /// </summary>
        private void OnTaskProgressChanged(Events.TaskProgress packet)
        {
            Debug.Log("On task progress changed: " + packet.subtasks[0].count + " " + packet.subtasks[0].total + " " + packet.isFinished);
            tasks.UpdateTask(packet.taskId, packet.subtasks, packet.isFinished);
        }

        /// <summary>
        /// Ignores updates for other users and sets only the remote side of contest points.
        /// </summary>
        private void OnContestPointsChanged(ContestPoints data)
        {
            if (data.userId != profile.userId)
                return;

            profile.contestPoints.remote = data.contestPoints;
        }

        /// <summary>
        /// For this player, tour points go to the remote side, while league points are overwritten
        /// directly.
        /// </summary>
        private void OnTourPointsChanged(Events.RoomUpdateLeaguePoints data)
        {
            if (data.userId != profile.userId)
                return;

            profile.tourPoints.remote = data.tourPoints;
            profile.points = data.points;
        }

        private void OnAdPointsUpdate(Events.AdPointsUpdate data)
        {
            // Replaces the whole list rather than merging it.
            adPointsAvailable = data.adPointsAvailable;
        }

        /// <summary>
        /// Copies the VIP flags and finish times. For each active flag it restarts that flag's
        /// expiry coroutine, stopping the previous one so only one runs per flag. Finish times are
        /// compared with Extensions.GetUnixTime.
        /// </summary>
        private void UpdateVipState(ServerResponseUserStatus stats)
        {
            isVip = stats.vip;
            vipFinishTime = stats.vipFinishTime;

            isSuperVip = stats.superVip;
            superVipFinishTime = stats.superVipFinishTime;

            if (isVip)
            {
                if(_checkVipCoroutine != null)
                    StopCoroutine(_checkVipCoroutine);
                _checkVipCoroutine = StartCoroutine(CheckVipState());
            }
            if (isSuperVip)
            {
                if(_checkSuperVipCoroutine != null)
                    StopCoroutine(_checkSuperVipCoroutine);
                _checkSuperVipCoroutine = StartCoroutine(CheckSuperVipState());
            }
        }

        Coroutine _checkVipCoroutine = null;
        /// <summary>
        /// Waits until the VIP finish time and then clears isVip. Example: finish 1000 and now 940
        /// mean a 60-second wait, after which isVip becomes false.
        /// </summary>
        IEnumerator CheckVipState()
        {
            // The wait is computed only while now is before the finish time, so the difference is
            // positive.
            if (readOnly.isVip && Extensions.GetUnixTime() < readOnly.vipFinishTime)
            {
                yield return new WaitForSeconds(readOnly.vipFinishTime - Extensions.GetUnixTime());
            }
            // Once the finish time has passed, the flag is cleared. Otherwise, for example if the
            // wait ended early, a fresh check is started.
            if (Extensions.GetUnixTime() >= readOnly.vipFinishTime)
            {
                PlayerStats.instance.isVip = false;
            }
            else
            {
                if (_checkVipCoroutine != null) StopCoroutine(_checkVipCoroutine);
                _checkVipCoroutine = StartCoroutine(CheckVipState());
            }
        }

        Coroutine _checkSuperVipCoroutine = null;
        /// <summary>
        /// Same timer as CheckVipState, applied to the super VIP flag and finish time.
        /// </summary>
        IEnumerator CheckSuperVipState()
        {
            if (readOnly.isSuperVip && Extensions.GetUnixTime() < readOnly.superVipFinishTime)
            {
                yield return new WaitForSeconds(readOnly.superVipFinishTime - Extensions.GetUnixTime());
            }
            if (Extensions.GetUnixTime() >= readOnly.superVipFinishTime)
            {
                PlayerStats.instance.isSuperVip = false;
            }
            else
            {
                if (_checkSuperVipCoroutine != null) StopCoroutine(_checkSuperVipCoroutine);
                _checkSuperVipCoroutine = StartCoroutine(CheckSuperVipState());
            }
        }

        /// <summary>
        /// A join by this player reloads the clan league state; joins by others are ignored.
        /// </summary>
        private void OnUserJoinedToClan(Profile userProfile)
        {
            if (userProfile.userId == profile.userId)
            {
                var progressState = new ProgressState();
                StartCoroutine(progressState.SafeContinue(clanLeague.LoadClubLeague(progressState)));
            }
        }

        /// <summary>
        /// Reloads the clan league without checking a user id.
        /// </summary>
        private void OnUserCreatedClan()
        {
            var progressState = new ProgressState();
            StartCoroutine(progressState.SafeContinue(clanLeague.LoadClubLeague(progressState)));
        }

        /// <summary>
        /// When this player leaves, the clan league score is zeroed and the status set to having no
        /// clan. For any exit, the player's clan is requested again through the controller, and the
        /// request state holds the result.
        /// </summary>
        private void OnUserLeftClan(Profile userProfile, bool isKick)
        {
            if (userProfile.userId == profile.userId)
            {
                clanLeague.score.remote = 0;
                clanLeague.SetNewStatus(ClanLeagueStatus.haventClan);
            }

            var requestState = new ProgressWithResultState<Clans.ClanData>();
            StartCoroutine(requestState.SafeContinue(_clansController.GetMyClan(requestState)));
        }
    }
}
