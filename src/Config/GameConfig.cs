/*
 * Holds the client's server-driven game options as a singleton MonoBehaviour whose public fields
 * are inspector defaults and whose private-setter properties are filled during startup.
 * PreloginData and Load each send a request through the game's backend connection; Load passes a
 * successful options response to LoadData. LoadData copies the response into properties, derives
 * feature flags and typed configs from the generic module list, pushes player-specific values into
 * the game's player stats, and then initializes a series of game controllers. SetupDependencies
 * must run before any of these because they all dereference the stored game. Afterwards,
 * UpdateModules refreshes module-driven flags, Reset restores empty values, and the URL helpers
 * fill placeholders in the stored templates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Mellemex.Utils;
using UnityEngine;
using Kiss.UI.Support;
using Kiss.ActionItems;
using Kiss.Albums;
using Kiss.Leagues;
using Kiss.Effects;
using Kiss.Utils;
using Kiss.Stats;
using Kiss.Advertisement;

namespace Kiss.Config
{
    /// <summary>
    /// Public fields are Unity-serialized defaults that can be tuned in the inspector, while the
    /// properties with private setters can only be assigned by this class's own methods, mainly
    /// Reset, LoadData, PreloginData and UpdateModule.
    /// </summary>
    public class GameConfig : SingletonMonoBehaviour<GameConfig>
    {
        /// <summary>
        /// Marked Serializable so Unity can store and edit it inline through the frames field
        /// below.
        /// </summary>
        [Serializable]
        public class FramesConfig
        {
            public int maxAvailableFramesLevel = 3;
            public int minAvailableAnimatedLevel = 3;
            public bool allowAllFramesAnimated = true;
            public float framesSpecialAnimationDelay = 10f;
            public bool debugFrames = true;
        }

        /// <summary>
        /// Raised by Load after LoadData finishes, on either the first or the fallback request; the
        /// null check makes having no subscribers harmless.
        /// </summary>
        public Action optionsLoaded;

        public Action<string> moduleLoaded;

        public FramesConfig frames;

        public string debugResolutionName;

        public string debugBuiltInResolutionName;

        public bool leagueStarsEnabled;

        public bool joinFriendEnable;

        public bool enableDebugBuildStatistics;

        public float giftsPoolDelay;

        public string framesTemplate;

        public string hatsTemplate;

        public string roomAvatarEffectTemplate;

        public float roomAvatareEffectDuration;

        /// <summary>
        /// The Range attribute only limits the inspector slider to 0 to 5 and does not clamp values
        /// assigned from code.
        /// </summary>
        [Range(0f, 5f)]
        public float roomAvatareEffectTestDuration;

        /// <summary>
        /// Inspector slider limited to 0 through 11; code assignments are not clamped.
        /// </summary>
        [Range(0, 11)]
        public int roomAvatareEffectTestPlace;

        public ulong minKissesForLeagues;

        public ulong minKissesForContest;

        /// <summary>
        /// The constructor seeds 17, and LoadData then overwrites it with the server value
        /// unconditionally.
        /// </summary>
        public int adultAge;

        public int maxNameLength;

        /// <summary>
        /// Assigned by SetupDependencies; PreloginData, Load and LoadData all reach the backend
        /// connection, dialogs, player stats and controllers through it.
        /// </summary>
        private Game _game;

        private object _loadedModule;

        /// <summary>
        /// Maps a config type to the module type string that carries its parameters;
        /// GetConfigFromModule looks entries up by type, and UpdateModule ignores any module whose
        /// type is not one of the values.
        /// </summary>
        private Dictionary<Type, string> _moduleMapping;

        public bool giftsShopV2Enabled { get; private set; }

        public string giftUrlTemplate { get; private set; }

        public ImageUrl bottleUrlPaths { get; private set; }

        public int bottleId { get; private set; }

        public bool isPaymentEnabled { get; private set; }

        public int kickDelay { get; private set; }

        public int kickPrice { get; private set; }

        public int kickSavePrice { get; private set; }

        public string productImageTemplate { get; private set; }

        public string unityProductImageTemplate { get; private set; }

        public string unityProductSizedImageTemplate { get; private set; }

        public string vipSubscriptionsUrl { get; private set; }

        public List<int> incrementChancesData { get; private set; }

        public int changeRoomCountdown { get; private set; }

        public bool isAvailableForeignRoom { get; private set; }

        public string banPhotoUrl { get; private set; }

        public bool enableValueAddedTax { get; private set; }

        public ImageUrl leagueCupUrlTemplates { get; private set; }

        public List<LeagueConfig> leaguesConfig { get; private set; }

        public ClanLeagueConfig clanLeagueConfig { get; private set; }

        public ClanLeagueState clanLeagueState { get; private set; }

        public List<ClanLeagueRewards> clanLeagueRewards { get; private set; }

        public List<WheelSector> wheelConfig { get; private set; }

        public WheelProduct wheelProduct { get; private set; }

        public ulong wheelPeriodHours { get; private set; }

        public TicketSubject[] ticketSubjects { get; private set; }

        public string leagueHelpRulesTemplate { get; private set; }

        public string clanLeagueHelpRulesTemplate { get; private set; }

        public string actionsLeagueHelpRulesTemplate { get; private set; }

        public float giftSelfSendingFactor { get; private set; }

        public float giftCollectionSelfSendingFactor { get; private set; }

        public List<string> purchasesSkus { get; private set; }

        public List<string> purchasesSkusMagicbox { get; private set; }

        public PurchaseComissions commissions { get; private set; }

        public List<string> popupsToShow { get; private set; }

        public NewbieGiftsData newbieGifts { get; private set; }

        public bool translatorEnabled { get; private set; }

        public string translatorLang { get; private set; }

        public QuickMessagesEnabledPlaces quickMessagesEnabledPlaces { get; private set; }

        public QuickMessagesConfig quickMessagesConfig { get; private set; }

        public bool effectsEnabled { get; private set; }

        public EffectsListReadOnly effects { get; private set; }

        public bool actionItemsEnabled { get; private set; }

        public ActionItemsConfig actionItemsConfig { get; private set; }

        public bool superVipEnabled { get; private set; }

        public SuperVipConfig superVipConfig { get; private set; }

        public bool dailyTaskEnabled { get; private set; }

        public DailyTaskConfig dailyTaskConfig { get; private set; }

        public bool freeNoviceBonusEnabled { get; private set; }

        public FreeNoviceBonusConfig freeNoviceBonusConfig { get; private set; }

        public bool hideOpponentsInfoEnabled { get; private set; }

        public bool offersBlockEnabled { get; private set; }

        public bool offlineRoomEnabled { get; private set; }

        public OfflineRoomConfig offlineRoomConfig { get; private set; }

        public bool giftCustomAnimateEnabled { get; private set; }

        public ClansConfig clans { get; private set; }

        public Gifts gifts { get; private set; }

        public Collections collections { get; private set; }

        public ProductsConfig products { get; private set; }

        public MagicBoxesConfig magicBoxesConfig { get; private set; }

        public InventoryConfig inventory { get; private set; }

        public ContestConfig contests { get; private set; }

        public ContestActionConfig contestAction { get; private set; }

        public List<RarityConfig> rarity { get; private set; }

        /// <summary>
        /// Set to the local DateTime.Now by Reset and by LoadData, so it records when options were
        /// last applied rather than a server time.
        /// </summary>
        public DateTime referenceTime { get; private set; }

        public SalesConfig sales { get; private set; }

        public List<AdPoint> adPoints { get; private set; }

        public List<AdPointProbability> adPointsProbability { get; private set; }

        public AlbumsConfig albums { get; private set; }

        public KingOfTherRoomConfig kingOfTherRoomConfig { get; private set; }

        public Dictionary<string, ExperimentConfig> experiments { get; private set; }

        public List<Module> modules { get; private set; }

        /// <summary>
        /// Looks up the player's current league id in leaguesConfig; it yields null when the player
        /// has no league, when the list is null, or when no entry has that id.
        /// </summary>
        public LeagueConfig currentLeagueConfig
        {
            get
            {
                if (PlayerStats.readOnly.league != null)
                {
                    return GetLeagueConfig(PlayerStats.readOnly.league.leagueId);
                }
                return null;
            }
        }

        public CoinBonusSale coinsBonusSale { get; private set; }

        public bool isVipPurchaseEnabled { get; private set; }

        /// <summary>
        /// Raw serverTime value from the options response, stored without conversion.
        /// </summary>
        public ulong server_time { get; private set; }

        /// <summary>
        /// Filled from the prelogin response tags and stays null until PreloginData succeeds, which
        /// CheckAvailableExperiment treats as no experiments.
        /// </summary>
        public List<string> avalaibleExperiments { get; private set; }

        public bool interactionTopEnabled { get; private set; }

        public InteractionsTopConfig interactionsTopConfig { get; private set; }

        public bool niceOffersEnabled { get; private set; }

        public NiceOffersConfig niceOffersConfig { get; private set; }

        public AdsConfig adsConfig { get; private set; }

        public bool adsEnabled { get; private set; }

        public bool mentorsEnabled { get; private set; }

        public MentorsConfig mentorsConfig { get; private set; }

        public bool multiGiftMenuEnabled { get; private set; }

        public bool dontShowMagicBoxDialog { get; private set; }

        /// <summary>
        /// Seeds defaults before any server data arrives: LoadData replaces the three templates
        /// only when the server sends non-empty ones, but replaces leagueStarsEnabled, adultAge and
        /// maxNameLength outright.
        /// </summary>
        public GameConfig()
        {
            leagueStarsEnabled = true;
            // Braced tokens such as {id}, {sex} and {resolution} are left in place for whatever
            // code consumes the template to substitute.
            framesTemplate = "http://content.example/inventory/frames/unity/ETC_frame_{id}_level-{level-id}_{sex}_{language}_{resolution}";
            hatsTemplate = "http://content.example/inventory/hats_unity/ETC_hat_{id}_{type}_{sex}_{language}_{resolution}";
            roomAvatarEffectTemplate = "http://content.example/unity/room_avatar_effects/{format}_{type}_{id}";
            roomAvatareEffectDuration = 3f;
            roomAvatareEffectTestDuration = 1f;
            roomAvatareEffectTestPlace = 1;
            minKissesForLeagues = 5uL;
            minKissesForContest = 5uL;
            adultAge = 17;
            maxNameLength = 20;

            // Only three config types are mapped; Dictionary.Add throws on a repeated key, so each
            // type may appear once.
            Dictionary<Type, string> moduleMapping = new Dictionary<Type, string>();
            moduleMapping.Add(typeof(DailyTaskConfig), "daily_quests");
            moduleMapping.Add(typeof(AdsConfig), "ads");
            moduleMapping.Add(typeof(MentorsConfig), "mentors");

            _moduleMapping = moduleMapping;
        }

        /// <summary>
        /// Must be called before PreloginData, Load or LoadData, since those methods use _game
        /// without a null check.
        /// </summary>
        public void SetupDependencies(Game game)
        {
            _game = game;
        }

        /// <summary>
        /// Returns the server-driven values to empty or default instances. It does not touch
        /// inspector fields or several loaded configs such as gifts, products and inventory, which
        /// keep their last loaded values.
        /// </summary>
        public void Reset()
        {
            giftUrlTemplate = string.Empty;
            bottleUrlPaths = new ImageUrl();
            bottleId = 0;
            isPaymentEnabled = false;
            kickDelay = 0;
            kickPrice = 0;
            kickSavePrice = 0;
            productImageTemplate = string.Empty;
            unityProductImageTemplate = string.Empty;
            unityProductSizedImageTemplate = string.Empty;
            vipSubscriptionsUrl = string.Empty;
            incrementChancesData = new List<int>();
            changeRoomCountdown = 0;
            isAvailableForeignRoom = false;
            banPhotoUrl = string.Empty;
            enableValueAddedTax = false;
            // Clear empties the existing lists in place, so other holders of these lists also see
            // them empty. Both lists are created by LoadData, so this step expects a prior load.
            purchasesSkus.Clear();
            purchasesSkusMagicbox.Clear();
            leagueCupUrlTemplates = new ImageUrl();
            leaguesConfig = new List<LeagueConfig>();
            clanLeagueConfig = new ClanLeagueConfig();
            clanLeagueState = new ClanLeagueState();
            clanLeagueRewards = new List<ClanLeagueRewards>();
            wheelConfig = new List<WheelSector>();
            wheelProduct = new WheelProduct();
            albums = new AlbumsConfig();
            actionItemsConfig = new ActionItemsConfig();
            interactionsTopConfig = new InteractionsTopConfig();
            interactionTopEnabled = false;
            superVipEnabled = false;
            superVipConfig = new SuperVipConfig();
            freeNoviceBonusConfig = new FreeNoviceBonusConfig();
            freeNoviceBonusEnabled = false;
            // Uses local now, the same clock LoadData uses.
            referenceTime = DateTime.Now;
            isVipPurchaseEnabled = false;
            giftsShopV2Enabled = false;
            hideOpponentsInfoEnabled = false;
            kingOfTherRoomConfig = new KingOfTherRoomConfig();
            offersBlockEnabled = false;
            offlineRoomEnabled = false;
            multiGiftMenuEnabled = false;
            offlineRoomConfig = new OfflineRoomConfig();
            experiments = new Dictionary<string, ExperimentConfig>();
            dailyTaskEnabled = false;
            dailyTaskConfig = new DailyTaskConfig();
            adsEnabled = false;
            adsConfig = new AdsConfig();
            mentorsEnabled = false;
            mentorsConfig = new MentorsConfig();
            modules = new List<Module>();
            dontShowMagicBoxDialog = false;
            giftCustomAnimateEnabled = false;
        }

        /// <summary>
        /// Inserts or replaces a single experiment config by key, so a repeated experimentType
        /// overwrites the earlier config instead of throwing. The experiments dictionary must
        /// already exist from Reset or LoadData.
        /// </summary>
        public void UpdateExperiment(string experimentType, ExperimentConfig experimentConfig)
        {
            if (experiments.ContainsKey(experimentType))
            {
                experiments[experimentType] = experimentConfig;
            }
            else
            {
                experiments.Add(experimentType,experimentConfig);
            }
        }

        /// <summary>
        /// Returns an empty string when no template is loaded; otherwise it substitutes the id. For
        /// example, a template containing {leagueId} with leagueId 7 yields the same text with 7 in
        /// that spot.
        /// </summary>
        public string GetLeagueCupImageUrl(uint leagueId)
        {
            if (leagueCupUrlTemplates == null)
            {
                return string.Empty;
            }
            string text = leagueCupUrlTemplates.ToString();
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return text.Replace("{leagueId}", leagueId.ToString());
        }

        /// <summary>
        /// Substitutes the current resolution name for {resolution} and the numeric id for {id}.
        /// For example, id 3 replaces every {id} with 3; a missing config or empty template gives
        /// an empty string.
        /// </summary>
        public string GetClanLeagueCupImageUrl(uint leagueId)
        {
            if (clanLeagueConfig == null || string.IsNullOrEmpty(clanLeagueConfig.template))
            {
                return string.Empty;
            }
            return clanLeagueConfig.template.Replace("{resolution}", Kiss.Utils.Resolution.currentName).Replace("{id}", leagueId.ToString());
        }

        /// <summary>
        /// {productId} becomes the enum's integer value, {ext} becomes the current resolution name,
        /// and {sex} becomes the lowercased gender name, so the default Gender.Male gives male. An
        /// empty template short-circuits to an empty string.
        /// </summary>
        public string GetProductImageUrl(ProductType productType, Gender gender = Gender.Male)
        {
            if (string.IsNullOrEmpty(unityProductImageTemplate))
            {
                return string.Empty;
            }
            return unityProductImageTemplate.Replace("{productId}", ((int)productType).ToString()).Replace("{ext}", Kiss.Utils.Resolution.currentName).Replace("{sex}", gender.ToString().ToLower());
        }

        /// <summary>
        /// Builds the localization key from the lowercased enum member name with a products_name_
        /// prefix, and passes the unmodified member name as the second argument.
        /// </summary>
        public string GetProductName(ProductType productType)
        {
            return LocalizationData.instance.GetString("products_name_" + productType.ToString().ToLower(), productType.ToString());
        }

        /// <summary>
        /// Unlike the gender overload, {size} receives the ProductSize member name without
        /// lowercasing, and the resolution token here is {resolution} rather than {ext}.
        /// </summary>
        public string GetProductImageUrl(ProductType productType, ProductSize size)
        {
            if (string.IsNullOrEmpty(unityProductSizedImageTemplate))
            {
                return string.Empty;
            }
            return unityProductSizedImageTemplate.Replace("{size}", size.ToString()).Replace("{resolution}", Kiss.Utils.Resolution.currentName).Replace("{productId}", ((int)productType).ToString());
        }

        /// <summary>
        /// Returns empty when the paths object is missing or renders as an empty string; otherwise
        /// {bottleId} is replaced with the loaded bottleId, which is 0 after Reset.
        /// </summary>
        public string GetBottleImageUrl()
        {
            if (bottleUrlPaths == null || string.IsNullOrEmpty(bottleUrlPaths.ToString()))
            {
                return string.Empty;
            }
            return bottleUrlPaths.ToString().Replace("{bottleId}", bottleId.ToString());
        }

        /// <summary>
        /// List.Find returns the first entry whose leagueId matches, or null when none does; a null
        /// list also yields null.
        /// </summary>
        public LeagueConfig GetLeagueConfig(uint leagueId)
        {
            if (leaguesConfig != null)
            {
                return leaguesConfig.Find((LeagueConfig x) => x.leagueId == leagueId);
            }
            return null;
        }

        /// <summary>
        /// Merges a partial update into the existing full daily task config by matching taskId.
        /// Full tasks with no matching short entry keep their old values, and short entries with no
        /// matching full task are ignored. It expects dailyTaskConfig and its task list to be
        /// non-null, which GetConfigFromModule only guarantees when the daily_quests module was
        /// enabled with parameters.
        /// </summary>
        public void UpdateDailyTaskConfig(DailyTaskConfigShort configShort)
        {
            dailyTaskConfig.finishTime = configShort.finishTime;
            dailyTaskConfig.rewardCollected = configShort.rewardCollected;
            dailyTaskConfig.availableDailyTasks = configShort.availableDailyTasks;
            // The explicit enumerator with using is equivalent to a foreach over the task list;
            // the loop mutates task objects and does not add or remove tasks.
            using (List<DailyTaskData>.Enumerator enumerator = dailyTaskConfig.tasks.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    DailyTaskData task = enumerator.Current;
                    // A linear search for each full task; if the short list repeats a taskId, only
                    // the first entry is applied.
                    DailyTaskDataShort dailyTaskDataShort = configShort.tasks.FirstOrDefault((DailyTaskDataShort x) => x.taskId == task.taskId);
                    if (dailyTaskDataShort != null)
                    {
                        task.enabled = dailyTaskDataShort.enabled;
                        task.rewardCollected = dailyTaskDataShort.rewardCollected;
                        task.totalStages = dailyTaskDataShort.totalStages;
                        task.completedStages = dailyTaskDataShort.completedStages;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the store listing link from the application identifier; the initial empty
        /// assignment is always overwritten.
        /// </summary>
        public string GetStoreUrl()
        {
            string result = string.Empty;
            result = "https://play.google.com/store/apps/details?id=" + Application.identifier;
            return result;
        }

        /// <summary>
        /// Matches when any tag contains expName as a substring, so a query of chat would also
        /// match a tag named chat_v2. It returns false before PreloginData has stored tags.
        /// </summary>
        public bool CheckAvailableExperiment(string expName)
        {
            return avalaibleExperiments != null && avalaibleExperiments.FindIndex((string x) => x.Contains(expName)) >= 0;
        }

        /// <summary>
        /// Sends the device id, client version and the engine name unity as one sub-step of the
        /// given progress. On success it sets the loading screen help texts and stores the
        /// experiment tags; on failure nothing here is changed and no error is written to state.
        /// </summary>
        public System.Collections.IEnumerator PreloginData(ProgressState state)
        {
            ProgressWithResultState<Kiss.Network.PreloginDataResponse> requestState = state.SubProgressWithResult<Kiss.Network.PreloginDataResponse>(1f);
            yield return requestState.SafeContinue(_game.backendConnection.SendServerRequestAsync<Kiss.Network.PreloginDataRequest, Kiss.Network.PreloginDataResponse>(requestState, new Kiss.Network.PreloginDataRequest
            {
                deviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier,
                clientVersionName = Version.current,
                clientEngine = "unity"
            }));
            if (requestState.isSuccess)
            {
                _game.kissDialogs.loadingScreen.SetHelpTexts(requestState.result.helpText);
                avalaibleExperiments = requestState.result.tags;
            }
        }

        /// <summary>
        /// Requests options up to twice. The first request asks for msgpack when the backend
        /// settings enable it, and on failure a second request is sent with an empty msgpack value.
        /// Only the second failure copies its error into state, and state.Complete runs at the end
        /// whichever path was taken.
        /// </summary>
        public System.Collections.IEnumerator Load(ProgressState state)
        {
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Sending options request");
            Kiss.Network.OptionsGetRequest requestParams = new Kiss.Network.OptionsGetRequest
            {
                msgpack = ((!SingletonMonoBehaviour<Kiss.Network.BackendConnectionSettings>.instance.enableMsgPack) ? string.Empty : "enable")
            };
            ProgressWithResultState<Kiss.Network.OptionsGetResponse> requestState = state.SeparateSubProgressWithResult<Kiss.Network.OptionsGetResponse>(1f);
            // Waits for the first request; success is then read from requestState, which the
            // request call fills.
            yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<Kiss.Network.OptionsGetRequest, Kiss.Network.OptionsGetResponse>(requestState, requestParams));
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Got options response");
            if (requestState.isSuccess)
            {
                yield return state.SafeContinue(LoadData(requestState.result));
                SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Loaded options data");
                if (optionsLoaded != null)
                {
                    optionsLoaded();
                }
            }
            else
            {
                // Fallback attempt with the msgpack flag cleared, using a fresh sub-progress so
                // the failed attempt's result is not reused.
                requestParams = new Kiss.Network.OptionsGetRequest
                {
                    msgpack = string.Empty
                };
                requestState = state.SeparateSubProgressWithResult<Kiss.Network.OptionsGetResponse>(1f);
                yield return state.SafeContinue(_game.backendConnection.SendServerRequestAsync<Kiss.Network.OptionsGetRequest, Kiss.Network.OptionsGetResponse>(requestState, requestParams));
                if (requestState.isSuccess)
                {
                    // The fallback path applies the same LoadData and raises optionsLoaded, but it
                    // records no loading-time markers.
                    yield return state.SafeContinue(LoadData(requestState.result));
                    if (optionsLoaded != null)
                    {
                        optionsLoaded();
                    }
                }
                else
                {
                    // Surfaces only the fallback request's error; the first attempt's error is
                    // dropped.
                    state.error = requestState.error;
                }
            }
            // Reached on success and on failure alike, so callers must check state.error rather
            // than completion to detect a failed load.
            state.Complete();
        }

        /// <summary>
        /// Applies an options response. The body contains no yield before its final yield break, so
        /// all of it runs in the first MoveNext call. Steps are ordered so that modules is set
        /// before the module lookups, and player stats are filled before the controllers are
        /// initialized.
        /// </summary>
        public System.Collections.IEnumerator LoadData(Kiss.Network.OptionsGetResponse data)
        {
            referenceTime = DateTime.Now;
            // Must come before the GetEnableFromModule and GetConfigFromModule calls below, which
            // read this list.
            modules = data.modules;
            giftUrlTemplate = data.giftUrlTemplate;
            bottleUrlPaths = data.bottleUrlPaths;
            bottleId = data.bottleId;
            isPaymentEnabled = data.isPaymentEnabled;
            kickDelay = data.kickDelay;
            kickPrice = data.kickPrice;
            kickSavePrice = data.kickSavePrice;
            productImageTemplate = data.productImageTemplate;
            unityProductImageTemplate = data.unityProductImageTemplate;
            unityProductSizedImageTemplate = data.unityProductSizedImageTemplate;
            vipSubscriptionsUrl = data.vipSubscriptionsUrl;
            incrementChancesData = data.incrementChancesData;
            changeRoomCountdown = data.changeRoomCountdown;
            isAvailableForeignRoom = data.isAvailableForeignRoom;
            banPhotoUrl = data.banPhotoUrl;
            enableValueAddedTax = data.enableValueAddedTax;
            leagueCupUrlTemplates = data.leagueCupUrlTemplates;
            leaguesConfig = data.leaguesConfig;
            clanLeagueConfig = data.clanLeagueConfig;
            clanLeagueState = data.clanLeagueState;
            clanLeagueRewards = data.clanLeagueRewards;
            wheelProduct = data.wheelProduct;
            wheelPeriodHours = data.wheelPeriodHours;
            ticketSubjects = data.ticketSubjects;
            leagueHelpRulesTemplate = data.leagueHelpRulesTemplate;
            clanLeagueHelpRulesTemplate = data.clanLeagueHelpRulesTemplate;
            actionsLeagueHelpRulesTemplate = data.actionsLeagueHelpRulesTemplate;
            giftSelfSendingFactor = data.giftSelfSendingFactor;
            giftCollectionSelfSendingFactor = data.giftCollectionSelfSendingFactor;
            contests = data.contest;
            contestAction = data.contestAction;
            rarity = data.rarity;
            popupsToShow = data.popups;
            adPoints = data.adPoints;
            adPointsProbability = data.adPointsProbability;
            clans = data.clans;
            albums = data.albums;
            coinsBonusSale = data.coinsBonusSale;
            leagueStarsEnabled = data.leagueStarsEnabled;
            // Wraps the raw magic box packs in a new config object on every load.
            magicBoxesConfig = new MagicBoxesConfig(data.magicBoxPacks);
            adultAge = data.adultAge;
            maxNameLength = data.maxNameLength;
            translatorEnabled = data.translatorEnabled;
            translatorLang = data.translatorLang;
            giftsShopV2Enabled = data.enableNewShop;
            quickMessagesEnabledPlaces = data.quickMessagesEnabledPlaces;
            quickMessagesConfig = data.quickMessagesConfig;
            commissions = data.commissions;
            interactionTopEnabled = data.interactionTopEnabled;
            interactionsTopConfig = data.interactionsTopConfig;
            superVipEnabled = data.superVipEnabled;
            superVipConfig = data.superVipConfig;
            freeNoviceBonusEnabled = data.freeNoviceBonusEnabled;
            freeNoviceBonusConfig = data.freeNoviceBonusConfig;
            hideOpponentsInfoEnabled = data.hideOpponentsInfoEnabled;
            // Falls back to an empty instance so this property is never null after a load, even
            // when the response omits it.
            kingOfTherRoomConfig = ((data.kingOfTheRoomConfig == null) ? new KingOfTherRoomConfig() : data.kingOfTheRoomConfig);
            offersBlockEnabled = data.offersBlockEnabled;
            niceOffersConfig = data.niceOffersConfig;
            niceOffersEnabled = data.niceOffersEnabled;
            multiGiftMenuEnabled = data.multiGiftMenuEnabled;
            offlineRoomConfig = data.offlineRoomConfig;
            offlineRoomEnabled = data.offlineRoomEnabled;
            // Replaces the whole dictionary, so entries added earlier through UpdateExperiment are
            // discarded on reload.
            experiments = data.experiments;
            dontShowMagicBoxDialog = data.dontShowMagicBoxDialog;
            // A flag is true only when a module of that type exists and is enabled. Each config is
            // default(T), meaning null for these config classes, when its module is missing,
            // disabled or has no parameters, so these configs can be null after a load even though
            // Reset sets empty instances.
            dailyTaskEnabled = GetEnableFromModule("daily_quests");
            dailyTaskConfig = GetConfigFromModule<DailyTaskConfig>();
            adsEnabled = GetEnableFromModule("ads");
            adsConfig = GetConfigFromModule<AdsConfig>();
            // This module sets only a flag; it has no config type and no mapping entry.
            giftCustomAnimateEnabled = GetEnableFromModule("gift_custom_animation");
            mentorsEnabled = GetEnableFromModule("mentors");
            mentorsConfig = GetConfigFromModule<MentorsConfig>();
            // Each bundle template overrides the constructor default only when the server sends a
            // non-empty value; otherwise the current template is kept.
            if (!string.IsNullOrEmpty(data.framesBundlesTemplate))
            {
                framesTemplate = data.framesBundlesTemplate;
            }
            if (!string.IsNullOrEmpty(data.hatsBundlesTemplate))
            {
                hatsTemplate = data.hatsBundlesTemplate;
            }
            if (!string.IsNullOrEmpty(data.roomAvatarEffectTemplate))
            {
                roomAvatarEffectTemplate = data.roomAvatarEffectTemplate;
            }
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Options basic loaded");
            // Both values are left unchanged when the response has no joinFriendOptions.
            if (data.joinFriendOptions != null)
            {
                joinFriendEnable = data.joinFriendOptions.enabled;
                _game.playerStats.friendToJoin = data.joinFriendOptions.inQueue;
            }
            // ToList copies the server sku collection into a new list, and a null collection
            // becomes an empty list, so both lists exist after any load.
            if (data.sku != null)
            {
                purchasesSkus = data.sku.ToList();
            }
            else
            {
                purchasesSkus = new List<string>();
            }
            if (data.skuMagicbox != null)
            {
                purchasesSkusMagicbox = data.skuMagicbox.ToList();
            }
            else
            {
                purchasesSkusMagicbox = new List<string>();
            }
            // Reads the first two rows and the first two values of each row, that is [0][0],
            // [0][1], [1][0] and [1][1], into two gift sources. When the data is absent,
            // newbieGifts keeps its previous value.
            if (data.newbieGiftsData != null && data.newbieGiftsData.Count > 0)
            {
                newbieGifts = new NewbieGiftsData(new NewbieGiftFrom(data.newbieGiftsData[0][0], data.newbieGiftsData[0][1]), new NewbieGiftFrom(data.newbieGiftsData[1][0], data.newbieGiftsData[1][1]));
            }
            // Treats dictionary keys as 1-based sector positions. The first pass sizes the list
            // with one null per entry, and the second places each sector at key minus 1. For
            // example, keys 3, 1, 2 in any enumeration order land at indexes 2, 0, 1.
            wheelConfig = new List<WheelSector>();
            foreach (KeyValuePair<int, WheelSector> wheelSector in data.wheelConfig)
            {
                wheelConfig.Add(null);
            }
            foreach (KeyValuePair<int, WheelSector> wheelSector2 in data.wheelConfig)
            {
                wheelConfig[wheelSector2.Key - 1] = wheelSector2.Value;
            }
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Options more basic loaded");
            // Builds typed lookups from the raw gift, collection, product and inventory data, with
            // a timing marker after each step.
            gifts = new Gifts(data.giftsList, data.giftConfigByGroupAndSex);
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Options gifts loaded");
            collections = new Collections(data.giftCollections);
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Options collections loaded");
            products = new ProductsConfig(data.products);
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Options products loaded");
            inventory = new InventoryConfig(data.inventory);
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Options inventory loaded");
            effectsEnabled = data.effectsEnabled;
            // effects is rebuilt only when effects are enabled: the raw data is type-checked first
            // and then wrapped. When effects are disabled, the previous effects object is left in
            // place.
            if (data.effectsEnabled)
            {
                effects = new EffectsListReadOnly();
                data.effects.CheckTypes();
                effects.SetObject(data.effects);
            }
            actionItemsEnabled = data.actionItemsEnabled;
            // Without action item sets in the response, actionItemsConfig keeps its earlier
            // instance from Reset or a prior load.
            if (data.actionItemsSets != null)
            {
                actionItemsConfig = new ActionItemsConfig(data.actionItemsSets);
            }
            sales = data.sales;
            // sales takes the response value even when null, and Initialize runs only on a
            // non-null value.
            if (sales != null)
            {
                sales.Initialize();
            }
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Options sales initialized");
            // From here the response writes player-specific data into the game's player stats,
            // which the controllers initialized below can then read.
            _game.playerStats.tasks.tasks = data.userTasks;
            _game.playerStats.league.Populate(data.leagueData);
            _game.playerStats.clanLeague.PopulateState(data.clanLeagueState);
            _game.playerStats.clanLeague.PopulateRewards(data.clanLeagueRewards);
            // Converts the relative time left into an absolute timestamp by adding the current
            // Unix time. For example, 3600 left at a current timestamp of 1,000,000 stores
            // 1,003,600.
            _game.playerStats.leftTimeForFreeSpin = data.leftTimeForFreeSpin + DateUtils.TimeNowUnixTimestamp();
            _game.playerStats.adPointsAvailable = data.adPointsAvailable;
            _game.playerStats.needShowDialogsIcon = data.needShowDialogsIcon;
            _game.playerStats.stickersBoosters = data.stickersBoosters;
            _game.playerStats.userInfo = data.user;
            // These Initialize calls come after every config and player stats assignment above, so
            // anything they read already reflects this load.
            _game.salesController.Initialize();
            _game.offersController.Initialize();
            _game.albumsController.Initialize();
            _game.actionItemsController.Initialize();
            _game.kingOfTheRoomController.Initialize();
            _game.dailyTaskController.Initialize();
            _game.offlineRoomController.Initialize();
            // Initialized only when the response carried a nice offers config, since the active
            // state is read from it.
            if (niceOffersConfig != null)
            {
                _game.niceOffersController.Initialize(niceOffersConfig.niceOffersActive);
            }
            isVipPurchaseEnabled = data.isVipPurchaseEnabled;
            server_time = data.serverTime;
            SingletonMonoBehaviour<Kiss.Statistics.PerformanceStatistics>.instance.TrackLoadingTime("Options loaded");            
            // Ends the coroutine without waiting a frame; the caller's yield on it finishes as
            // soon as the body has run.
            yield break;
        }

        /// <summary>
        /// Does nothing until LoadData has stored at least one module. Each update is applied in
        /// order, so a later update for the same type overrides an earlier one. The modules list
        /// itself is not modified, so GetEnableFromModule still reports the originally loaded
        /// values.
        /// </summary>
        public void UpdateModules(List<Module> updModules)
        {
            if (modules == null || modules.Count == 0)
            {
                return;
            }
            foreach (Module updModule in updModules)
            {
                UpdateModule(updModule);
            }
        }

        /// <summary>
        /// Returns false for a missing or empty module list or an unknown type; otherwise it
        /// reports the enabled flag of the first module whose type matches.
        /// </summary>
        private bool GetEnableFromModule(string moduleType)
        {
            if (modules == null || modules.Count == 0)
            {
                return false;
            }
            Module module = modules.Find(x => x.type == moduleType);
            return module != null && module.enabled;
        }

        /// <summary>
        /// Resolves the module type for T through _moduleMapping, so DailyTaskConfig looks for
        /// daily_quests. Unmapped types, disabled modules and an empty module list yield
        /// default(T). The loosely typed parameters are serialized to JSON and deserialized as T,
        /// which converts them into the typed config.
        /// </summary>
        private T GetConfigFromModule<T>()
        {
            if (modules == null || modules.Count == 0)
            {
                return default(T);
            }
            string value;
            if (_moduleMapping.TryGetValue(typeof(T), out value))
            {
                if (!GetEnableFromModule(value))
                {
                    return default(T);
                }
                // The lookup repeats the one inside GetEnableFromModule and finds the same first
                // module, so it is non-null here; the error below therefore fires only when that
                // module has no parameters.
                Module module = modules.Find(x => x.type == value);
                if (module != null && module.parameters != null)
                {
                    string json = JsonConvert.SerializeObject(module.parameters);
                    T result = JsonConvert.DeserializeObject<T>(json);
                    return result;
                }
                Debug.LogError("Unable to find module with parameters: " + typeof(T));
            }
            return default(T);
        }

        /// <summary>
        /// Ignores module types that are not values in _moduleMapping. Unlike GetConfigFromModule,
        /// a matched module's config is deserialized even when the module is disabled. Null
        /// parameters serialize to the JSON text null, which deserializes to a null config.
        /// </summary>
        private void UpdateModule(Module module)
        {
            if (!_moduleMapping.ContainsValue(module.type))
            {
                return;
            }
            // Serialized once before the switch so each case can deserialize the same JSON into
            // its own config type.
            string text = JsonConvert.SerializeObject(module.parameters);
            switch (module.type)
            {
                case "daily_quests":
                    dailyTaskEnabled = module.enabled;
                    dailyTaskConfig = JsonConvert.DeserializeObject<DailyTaskConfig>(text);
                    break;
                case "ads":
                    adsEnabled = module.enabled;
                    adsConfig = JsonConvert.DeserializeObject<AdsConfig>(text);
                    break;
                case "gift_custom_animation":
                    giftCustomAnimateEnabled = module.enabled;
                    break;
                case "mentors":
                    mentorsEnabled = module.enabled;
                    mentorsConfig = JsonConvert.DeserializeObject<MentorsConfig>(text);
                    break;
            }
        }
    }
}
