/*
 * Holds the options the server returns to the client: asset URL templates, prices, feature
 * switches, and configs for leagues, clans, gifts, shop, payments and rooms. It also holds user
 * state such as server time and the user record. The class is marked DataContract and MsgPack, so
 * only DataMember properties belong to the contract. Where a DataMember gives a Name, that Name is
 * the wire key instead of the property name. Every setter is private, so values come only from the
 * deserializer and the rest of the code just reads them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.ActionItems;
using Kiss.Advertisement;
using Kiss.Albums;
using Kiss.Config;
using Kiss.Effects;
using Kiss.Leagues;
using Kiss.Player;
using Kiss.Stats;
using Kiss.UI.Common;
using Kiss.UI.Support;
using Gift = Kiss.Config.Gift;

namespace Kiss.Network
{
	/// <summary>
	/// SupportsSmartTag sets Default at class level. Each member up to niceOffersEnabled names its
	/// own tag: AvatarMaker, Tutorial, ShopHat or Payment.
	/// </summary>
	[MsgPack, DataContract]
	[SupportsSmartTag(DefaultSmartTag.Default)]
	public class OptionsGetResponse
	{
		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string giftUrlTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public ImageUrl bottleUrlPaths { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public int bottleId { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public bool isPaymentEnabled { get; private set; }

		/// <summary>
		/// The kick delay and prices arrive as plain ints and nothing here checks their range, so a
		/// negative or zero value passes through unchanged.
		/// </summary>
		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public int kickDelay { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public int kickPrice { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public int kickSavePrice { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string productImageTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string unityProductImageTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string unityProductSizedImageTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string framesBundlesTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string hatsBundlesTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string roomAvatarEffectTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string vipSubscriptionsUrl { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public List<int> incrementChancesData { get; private set; }

		/// <summary>
		/// Name maps the snake_case key change_room_countdown onto this property. The property can
		/// be renamed freely, but editing Name stops the value from being read, and it then stays
		/// 0.
		/// </summary>
		[DataMember(Name = "change_room_countdown")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public int changeRoomCountdown { get; private set; }

		[DataMember(Name = "is_available_foreign_room")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public bool isAvailableForeignRoom { get; private set; }

		[DataMember(Name = "ban_photo_url")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string banPhotoUrl { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public bool enableValueAddedTax { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public ImageUrl leagueCupUrlTemplates { get; private set; }

		/// <summary>
		/// The wire key is the singular leagueConfig while the property name is plural, so search
		/// for the Name value when tracing this field in the server payload.
		/// </summary>
		[DataMember(Name = "leagueConfig")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public List<LeagueConfig> leaguesConfig { get; private set; }

		[DataMember(Name = "clan_league")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public ClanLeagueConfig clanLeagueConfig { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public Dictionary<int, WheelSector> wheelConfig { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public WheelProduct wheelProduct { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public TicketSubject[] ticketSubjects { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string leagueHelpRulesTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string actionsLeagueHelpRulesTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string clanLeagueHelpRulesTemplate { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public float giftSelfSendingFactor { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public float giftCollectionSelfSendingFactor { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public ProductsIaps products { get; private set; }

		[DataMember(Name = "is_vip_purchase_enabled")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public bool isVipPurchaseEnabled { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string[] sku { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public string[] skuMagicbox { get; private set; }

		/// <summary>
		/// The points and their probabilities come under separate keys, and nothing here ties them
		/// together, so their lengths and order need not match.
		/// </summary>
		[DataMember(Name = "ad_points")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public List<AdPoint> adPoints { get; private set; }

		[DataMember(Name = "ad_points_probability")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public List<AdPointProbability> adPointsProbability { get; private set; }

		[DataMember(Name = "clan")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public ClansConfig clans { get; private set; }

		[DataMember(Name = "adult_age")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public int adultAge { get; private set; }

		[DataMember(Name = "max_name_length")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public int maxNameLength { get; private set; }

		[DataMember(Name = "quickMessagesList")]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public QuickMessagesConfig quickMessagesConfig { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.AvatarMaker)]
		public PurchaseComissions commissions { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public List<Gift> giftsList { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public List<GenderGiftGroupsConfig> giftConfigByGroupAndSex { get; private set; }

		/// <summary>
		/// Both list levels keep the order the server sends. Either level may be empty, so check
		/// counts before indexing by position.
		/// </summary>
		[DataMember]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public List<List<CollectionGroup>> giftCollections { get; private set; }

		/// <summary>
		/// Three-level nested list of uint values read from key newbieGifts. Any level may be empty
		/// or shorter than expected, so check counts before indexing into it.
		/// </summary>
		[DataMember(Name = "newbieGifts")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public List<List<List<uint>>> newbieGiftsData { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public EffectsList effects { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public bool effectsEnabled { get; private set; }

		[DataMember(Name = "unique_animation_items")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public List<ActionItemsSet> actionItemsSets { get; private set; }

		[DataMember(Name = "unique_animation_items_enabled")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public bool actionItemsEnabled { get; private set; }

		[DataMember(Name = "interactions_top_config")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public InteractionsTopConfig interactionsTopConfig { get; private set; }

		[DataMember(Name = "interaction_top_enabled")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public bool interactionTopEnabled { get; private set; }

		[DataMember(Name = "super_vip_enabled")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public bool superVipEnabled { get; private set; }

		[DataMember(Name = "super_vip_config")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public SuperVipConfig superVipConfig { get; private set; }

		[DataMember(Name = "hide_opponents_info_enabled")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public bool hideOpponentsInfoEnabled { get; private set; }

		[DataMember(Name = "offers_block_enabled")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public bool offersBlockEnabled { get; private set; }

		[DataMember(Name = "offline_room_config")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public OfflineRoomConfig offlineRoomConfig { get; private set; }

		/// <summary>
		/// Each enabled flag and its config arrive under separate keys. A config can be present
		/// while its flag is false, or absent (null) while the flag is true, so check both before
		/// use.
		/// </summary>
		[DataMember(Name = "offline_room_enabled")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public bool offlineRoomEnabled { get; private set; }

		[DataMember(Name = "king_of_the_room_options")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public KingOfTherRoomConfig kingOfTheRoomConfig { get; private set; }

		[DataMember(Name = "multi_gift_menu_enabled")]
		[SmartTag(DefaultSmartTag.Tutorial)]
		public bool multiGiftMenuEnabled { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.ShopHat)]
		public List<InventoryGroup> inventory { get; private set; }

		[DataMember(Name = "contest_config")]
		[SmartTag(DefaultSmartTag.ShopHat)]
		public ContestConfig contest { get; private set; }

		[DataMember(Name = "translator_enabled")]
		[SmartTag(DefaultSmartTag.ShopHat)]
		public bool translatorEnabled { get; private set; }

		[DataMember(Name = "contest_action_config")]
		[SmartTag(DefaultSmartTag.ShopHat)]
		public ContestActionConfig contestAction { get; private set; }

		[DataMember(Name = "rarity")]
		[SmartTag(DefaultSmartTag.ShopHat)]
		public List<RarityConfig> rarity { get; private set; }

		[DataMember(Name = "translator_lang")]
		[SmartTag(DefaultSmartTag.ShopHat)]
		public string translatorLang { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.Payment)]
		public SalesConfig sales { get; private set; }

		/// <summary>
		/// Task here resolves to a type from the imported Kiss namespaces, not
		/// System.Threading.Tasks, which this file does not import.
		/// </summary>
		[DataMember]
		[SmartTag(DefaultSmartTag.Payment)]
		public List<Task> userTasks { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.Payment)]
		public int userHasTasks { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.Payment)]
		public List<MagicBox> magicBoxPacks { get; private set; }

		[DataMember(Name = "ad_points_available")]
		[SmartTag(DefaultSmartTag.Payment)]
		public List<string> adPointsAvailable { get; private set; }

		[DataMember]
		[SmartTag(DefaultSmartTag.Payment)]
		public AlbumsConfig albums { get; private set; }

		[DataMember(Name = "coins_bonus_sale")]
		[SmartTag(DefaultSmartTag.Payment)]
		public CoinBonusSale coinsBonusSale { get; private set; }

		[DataMember(Name = "league_stars_enabled")]
		[SmartTag(DefaultSmartTag.Payment)]
		public bool leagueStarsEnabled { get; private set; }

		[DataMember(Name = "stickerBooster")]
		[SmartTag(DefaultSmartTag.Payment)]
		public StickersBoosters stickersBoosters { get; private set; }

		/// <summary>
		/// String-keyed map of experiment configs. A missing experiment is just a missing key, so
		/// use TryGetValue rather than the indexer, which throws KeyNotFoundException.
		/// </summary>
		[DataMember]
		[SmartTag(DefaultSmartTag.Payment)]
		public Dictionary<string, ExperimentConfig> experiments { get; private set; }

		[DataMember(Name = "nice_offers_config")]
		[SmartTag(DefaultSmartTag.Payment)]
		public NiceOffersConfig niceOffersConfig { get; private set; }

		[DataMember(Name = "nice_offers_enabled")]
		[SmartTag(DefaultSmartTag.Payment)]
		public bool niceOffersEnabled { get; private set; }

		/// <summary>
		/// Members from here on carry no SmartTag of their own.
		/// </summary>
		[DataMember]
		public League leagueData { get; private set; }

		/// <summary>
		/// Unsigned, like wheelPeriodHours and serverTime. Subtracting a larger value wraps around
		/// instead of going negative: for example, 5UL - 10UL gives 18446744073709551611 in
		/// unchecked code.
		/// </summary>
		[DataMember]
		public ulong leftTimeForFreeSpin { get; private set; }

		[DataMember]
		public ulong wheelPeriodHours { get; private set; }

		[DataMember]
		public List<string> popups { get; private set; }

		[DataMember(Name = "server_time")]
		public ulong serverTime { get; private set; }

		[DataMember(Name = "clan_league_state")]
		public ClanLeagueState clanLeagueState { get; private set; }

		[DataMember(Name = "clan_league_rewards")]
		public List<ClanLeagueRewards> clanLeagueRewards { get; private set; }

		/// <summary>
		/// The key sit_down_to_friends echoes the sit_down_to_friend endpoint that
		/// JoinFriendRequest calls.
		/// </summary>
		[DataMember(Name = "sit_down_to_friends")]
		public JoinFriendOptions joinFriendOptions { get; private set; }

		[DataMember(Name = "need_show_dialogs_icon")]
		public bool needShowDialogsIcon { get; private set; }

		[DataMember]
		public bool enableNewShop { get; private set; }

		/// <summary>
		/// This key is separate from quickMessagesList, which fills quickMessagesConfig; the two
		/// must not be confused when editing Names.
		/// </summary>
		[DataMember(Name = "quickMessagesEnableConfig")]
		public QuickMessagesEnabledPlaces quickMessagesEnabledPlaces { get; private set; }

		[DataMember(Name = "user")]
		public UserInfo user { get; private set; }

		[DataMember(Name = "free_novice_products_enabled")]
		public bool freeNoviceBonusEnabled { get; private set; }

		[DataMember(Name = "free_novice_products_config")]
		public FreeNoviceBonusConfig freeNoviceBonusConfig { get; private set; }

		/// <summary>
		/// The wire key dont_box_after_close_shop differs greatly from the property name, so
		/// searching the payload for one will not find the other.
		/// </summary>
		[DataMember(Name = "dont_box_after_close_shop")]
		public bool dontShowMagicBoxDialog { get; private set; }

		[DataMember]
		public List<Module> modules { get; private set; }

		/// <summary>
		/// Public parameterless constructor for the deserializer. Until it fills them,
		/// reference-typed properties are null, numbers are 0 and flags are false.
		/// </summary>
		public OptionsGetResponse()
		{
		}
	}
}
