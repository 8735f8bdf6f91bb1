/*
 * Holds the string keys under which settings, shown flags, dates and cached JSON are stored, so
 * readers and writers use the same key. The stored key is the field's string value, not its name.
 * Renaming a field keeps saved data reachable, but editing a string loses access to values saved
 * under the old one.
 */
namespace Kiss
{
	#region

	using Kiss.ActionItems;
	using UnityEngine;

	#endregion

	/// <summary>
	/// The fields are public and not readonly, so any code can reassign a key at run time. All
	/// later reads and writes then use the new string.
	/// </summary>
	public static class PlayerPrefsKeys
	{
		public static string leaguePromoPopupShown = "leaguePromoPopupShown";
		public static string leagueScreenShown = "leagueScreenShown";
        public static string actionLeagueScreenShown = "actionLeagueScreenShown";
        public static string clubLeagueScreenShown = "clubLeagueScreenShown";
		public static string vipPromoPopupShown = "vipPromoPopupShown";
		public static string isSoundOff = "isSoundOff";
		public static string lastSelectedServer = "lastSelectedServer";
		/// <summary>
		/// The field name and the stored key differ here: code refers to the field, while storage
		/// sees lastUsedNetwork.
		/// </summary>
		public static string lastUsedSocnetPrefsKey = "lastUsedNetwork";
		public static string pushToken = "pushToken";
		public static string pushRequestPopupShown = "pushRequestPopupShown";
		public static string pushRepeatTime = "pushRepeatTime";
		public static string pushAccessGranted = "pushAccessGranted";
		public static string rateUsShowedDate = "rateUsShowedDate";
		public static string rateUsDontShow = "rateUsDontShow";
		public static string effectsPromoShows = "effectsPromoShows";
		public static string actionFramesPromoShows = "actionFramesPromoShows";
		public static string leagueExpirationTime = "leagueExpirationTime";
		public static string vipKissDontShow = "vipKissDontShow";
		public static string buyNGiftsShowedTimes = "buyNGiftsShowedTimes";
		public static string registeredTime = "registeredTime";
		public static string coinsSalePromoShownDate = "coinsSalePromoShownDate";
		public static string newItemsConfigJson = "newItemsConfigJson";
		public static string newEffectItemsConfigJson = "newEffectItemsConfigJson";
		/// <summary>
		/// NewActionItemsConfig writes its whole serialized JSON under this key with
		/// PlayerPrefs.SetString on every AddNewItem call.
		/// </summary>
		public static string newActionItemsConfigJson = "newActionItemsConfigJson";
		public static string magicBoxShownFirstTime = "magicBoxShownFirstTime";
		public static string magicBoxLastShowingTime = "magicBoxLastShowingTime";
		public static string magicBoxLastShowingInRoomTime = "magicBoxLastShowingInRoomTime";
		public static string firstPerformanceTestPassed = "firstPerformanceTestPassed";
		/// <summary>
		/// Stored under the string with the V2 suffix, so values saved under the key without the
		/// suffix are not read through this field.
		/// </summary>
		public static string christmasPromoShownDate = "christmasPromoShownDateV2";
		public static string coinsBonusSalePromoShownDate = "coinsBonusSalePromoShownDate";
		public static string magicalKissShownDate = "magicalKissShownDate";
		public static string magicBoxEnableTime = "magicBoxEnableTime";
		public static string dailyLoginDate = "dailyLoginDate";
		public static string isAdsRewardVideoShown = "isAdsRewardVideoShown";
		public static string clanSortingDataJson = "clanSortingDataJson";
		public static string showedAlbumSticker = "showedAlbumSticker";
		public static string albumsScrolledDownTimes = "albumsScrolledDownTimes";
		public static string albumsControlSum = "albumsControlSum";
		public static string userId = "userId";
		public static string taskRewardAdsRepeatTime = "taskRewardAdsRepeatTime";
		//chat
		public static string chatTutorialRoomShown = "chatTutorialRoomShown";
		public static string chatTutorialClansShown = "chatTutorialClansShown";
		public static string chatTutorialPersonalShown = "chatTutorialPersonalShown";
		
		//Stats
		public static string sessionLogStart = "sessionLogStart";
		public static string sessionLogFinish = "sessionLogFinish";
		public static string sessionLogCount = "sessionLogCount";
		public static string sessionLogPause = "sessionLogPause";
		public static string sessionLogDay = "sessionLogDay";

        //Action League
        public static string actionLeaguePromoShown = "actionLeaguePromoShown";

        //League pass
        public static string leaguePassShownDate = "leaguePassShownDate";

        //Mobile device
        public static string mobileDeviceToken = "mobileDeviceToken";
        public static string mobileDeviceLinked = "mobileDeviceLinked";

        //Keys for server request
        public static string serversRequestHeaderKey = "serversRequestHeaderKey";
        public static string serversRequestHeaderValue = "serversRequestHeaderValue";

        public static string freeNoviceCoinsDialogShownFirstTime = "freeNoviceCoinsDialogShownFirstTime";

        //April
        public static string aprilSaleShownDate = "aprilSaleShownDate";
	}
}
