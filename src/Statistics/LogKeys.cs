/*
 * Holds event names for the statistics channels as static strings: LogKeys for user actions,
 * screens, purchases and promotions, and PerformanceKeys for loading times and frame rates. A
 * channel receives the string value as keyName, not the field name. GrafanaChannel passes it to
 * the logger unchanged, and KibanaChannel prepends "kiss_". Nothing here calls a channel, so these
 * fields matter only where other code reads them.
 */
namespace Kiss.Statistics
{
	/// <summary>
	/// The fields are static but neither const nor readonly, so any code may reassign them at
	/// runtime, and they cannot appear in switch case labels or attribute arguments. Changing a
	/// value renames the event downstream, while renaming only a field changes nothing that is
	/// sent. Each value is currently distinct; reusing an existing string for a new field would
	/// merge two events.
	/// </summary>
	public static class LogKeys
	{
		public static string vipBuyClick = "vip_buy_click";
		public static string vipBuyClickFromPromo = "vip_buy_click_from_promo";
		public static string purchaseVipSuccess = "purchase_vip_success";
		public static string purchaseCompletedSuccess = "purchase_completed_success";
		public static string purchaseCompletedFailed = "purchase_completed_failed";

		/// <summary>
		/// This clicked event sits apart from magicKissPromoShown, purchaseMagicKissSuccess and
		/// purchaseMagicKissFailed further down. Searching for purchase_magic_kiss finds all three
		/// purchase names.
		/// </summary>
		public static string purchaseMagicKissClicked = "purchase_magic_kiss_clicked";

		public static string starsHelpShown = "stars_help_shown";
		public static string starsPlayerPressed = "stars_player_pressed";
		public static string leagueSuperPrizeClick = "league_super_prize_click";

		public static string authSuccess = "auth_success";
		/// <summary>
		/// The value orders its words as auth_and_load_success, unlike the field name, so search by
		/// the string rather than the identifier.
		/// </summary>
		public static string authSuccessAndLoad = "auth_and_load_success";
		public static string loadingProgress = "loading_progress";
		public static string popupShow = "popup_show";

		public static string headerPopupCloseClick = "header_popup_close_click";

		public static string authScreenLoginClick = "auth_screen_login_click";
		public static string authScreenAnotherSocnetClick = "auth_screen_another_socnet_click";
		public static string authScreenOpen = "auth_screen_open";
		public static string wheelScreenClick = "wheel_screen_click";
		public static string inventoryScreenClick = "inventory_screen_click";
		public static string contactsScreenClick = "contacts_screen_click";
		public static string leagueScreenClick = "league_screen_click";
		public static string contestScreenClick = "contest_screen_click";
		public static string guestsScreenClick = "guests_screen_click";
		public static string vipScreenClick = "vip_screen_click";
		/// <summary>
		/// These names start with super_vip_, while the sVip fields at the end start with s_vip_,
		/// so one prefix filter does not match both groups.
		/// </summary>
		public static string superVipScreenClick = "super_vip_screen_click";
		public static string superVipTrialApplied = "super_vip_trial_applied";
		public static string clanScreenClick = "clan_screen_click";
		public static string clanLeaved = "clan_leaved";
		public static string clanJoined = "clan_joined";
		public static string clanRemoved = "clan_removed";
		
		public static string profileSettingsExitClick = "profile_settings_exit_click";
		public static string profileOpen = "profile_open";
		public static string profileAddContactClick = "profile_add_contact_click";
		public static string profileComplainClick = "profile_complain_click";
		public static string personalChatSendMessageClick = "personal_chat_send_message_click";
		public static string leagueMainTabClick = "league_main_tab_click";
		public static string leagueCommonTopTabClick = "league_common_top_tab_click";
		public static string leagueHelpClick = "league_help_click";
		public static string roomExitMenuClick = "room_exit_menu_click";
		public static string roomRandomClick = "room_random_click";
		public static string roomForeignClick = "room_foreign_click";
		public static string roomExitClick = "room_exit_click";
		public static string roomIncreaseChancesClick = "room_increase_chances_click";
		public static string roomOpenChatClick = "room_open_chat_click";
		public static string roomHideChatClick = "room_hide_chat_click";
		public static string roomSendChatMessageClick = "room_send_chat_message_click";
		public static string roomContextKickClick = "room_context_kick_click";
		public static string roomContextNameInChatClick = "room_context_name_in_chat_click";
		public static string roomMultigiftClick = "room_multigift_click";
		public static string roomDialogKickSaveClick = "room_dialog_kick_save_click";
		/// <summary>
		/// Through KibanaChannel's prefix this name is sent as kiss_kiss_answer_click.
		/// </summary>
		public static string kissAnswerClick = "kiss_answer_click";
		public static string purchasePopupBonusClick = "purchase_popup_bonus_click";
		public static string purchasePopupBuyClick = "purchase_popup_buy_click";

		public static string purchaseSuccess = "purchase_success";
		/// <summary>
		/// A prefix filter on purchase_success also matches purchase_success_id, so count these two
		/// events by exact name.
		/// </summary>
		public static string purchaseSuccessId = "purchase_success_id";
		public static string purchaseComission = "purchase_comission";
		/// <summary>
		/// Several values here differ from their field names: purchaseStats sends
		/// purchase_statistic, purchaseInitialized sends purchase_init, purchaseStoreInitialized
		/// sends purchase_store_init, and purchaseFailedReason sends purchase_failed_r.
		/// </summary>
		public static string purchaseStats = "purchase_statistic";
		public static string purchaseInitialized = "purchase_init";
		public static string purchaseStoreInitialized = "purchase_store_init";
		public static string purchaseFailed = "purchase_failed";
		public static string purchaseFailedReason = "purchase_failed_r";
		public static string purchaseValidated = "purchase_validated";
		public static string purchaseNotValidated = "purchase_not_validated";
		public static string cantPurchaseShown = "cant_purchase_shown";

		public static string personalChatClick = "personal_chat_click";
		public static string tasksPopupClick = "tasks_popup_click";
		public static string moneyAddClick = "money_add_click";
		public static string popupNeedMoneyBuyClick = "popup_need_money_buy_click";
		public static string buyGiftsMenuClick = "buy_gifts_menu_click";
		public static string giftShopClick = "gift_shop_click";
		public static string giftShopTabClick = "gift_shop_tab_click";
		public static string giftShopSubTabClick = "gift_shop_sub_tab_click";
		public static string collectionsPreviewClick = "collections_preview_click";
		public static string collectionsPresentGiftClick = "collections_present_gift_click";
		public static string collectionsPresentClick = "collections_present_click";
		/// <summary>
		/// The field name is plural, but the value is actionframe_preview_click, with actionframe
		/// as one word.
		/// </summary>
		public static string actionFramesPreviewClick = "actionframe_preview_click";
		public static string shopCategoryClick = "shop_category_click";

		public static string metaSaleSliding = "meta_sale_sliding";

		public static string tutorialStart = "tutorial_start";
		public static string tutorialProgress = "tutorial_progress";

		public static string localPushReceive = "local_push_receive";
		public static string localPushVisit = "local_push_visit";
		public static string remotePushReceive = "remote_push_receive";
		public static string remotePushVisit = "remote_push_visit";

		public static string freeNewbieGiftOpen = "free_newbie_gift_open";
		public static string freeNewbieGiftSent = "free_newbie_gift_sent";
		public static string freeNewbieGiftAutohint = "free_newbie_gift_autohint";

		public static string coinsSalePromoShown = "coins_sale_promo_shown";
		public static string coinsSalePromoShopClicked = "coins_sale_promo_shop_clicked";

		public static string openedMagicPackDialog = "opened_magic_pack_dialog";
		/// <summary>
		/// The value leaves out the "of" in the field name: opened_description_magic_pack.
		/// </summary>
		public static string openedDescriptionOfMagicPack = "opened_description_magic_pack";
		public static string purchaseMagicPackClicked = "purchase_magic_pack_clicked";
		public static string purchaseMagicPackSuccess = "purchase_magic_pack_success";
		public static string purchaseMagicPackFailed = "purchase_magic_pack_failed";
		public static string openedLeaguepassDialog = "opened_leaguepass_dialog";
		public static string leaguepassPurchaseSuccess = "leaguepass_purchase_success";

		/// <summary>
		/// The field name ends in Pressed, but the value ends in clicked, like the value of
		/// coinsSalePromoShopClicked.
		/// </summary>
		public static string coinsBonusSalePromoShopPressed = "coins_bonus_sale_promo_shop_clicked";
		public static string magicKissPromoShown = "magic_kiss_promo_shown";
		public static string purchaseMagicKissSuccess = "purchase_magic_kiss_success";
		public static string purchaseMagicKissFailed = "purchase_magic_kiss_failed";

		public static string adsShow = "ads_show";
		public static string adsGetReward = "ads_get_reward";
		/// <summary>
		/// This is an ordinary event name. GrafanaChannel.SendError instead builds 3error_ plus its
		/// key, and no value here begins with a digit, so the two kinds of name never collide.
		/// </summary>
		public static string adsErrGetReward = "ads_err_get_reward";

		/// <summary>
		/// This is the only value here without underscores; it keeps the field's camelCase form
		/// exactly.
		/// </summary>
		public static string messageErrSend = "messageErrSend";
		public static string clickButton = "click_button";

		public static string albumsStickerClicked = "albums_sticker_clicked";
		public static string albumsScreenVisit = "albums_screen_visit";
		public static string albumsScreenHelpPressed = "albums_screen_help_pressed";
		public static string albumsFirstStickerPopupShown = "albums_first_sticker_popup_shown";
		public static string albumsExchangeClicked = "albums_exchange_clicked";
		public static string albumsPromoPopupShown = "albums_promo_popup_shown";
		public static string albumsStickerAnimationShown = "albums_sticker_animation_shown";
		public static string albumsActionHelpPressed = "albums_action_help_pressed";
		public static string albumsCollectionPrizePressed = "albums_collection_prize_pressed";

		public static string clubLeagueHelpPressed = "club_league_help_pressed";
		/// <summary>
		/// The value adds top after club_league, which the field name does not show.
		/// </summary>
		public static string clubLeagueWidgetPressed = "club_league_top_widget_pressed";
		public static string clubLeagueScreenOpened = "club_league_screen_opened";

		public static string starsProgressPressed = "stars_progress_pressed";
		public static string starsLeagueGroupPressed = "stars_league_group_pressed";
		public static string starsDayShown = "stars_day_shown";

		public static string joinFriendPressed = "join_friend_pressed";
		public static string joinFriendSelectUser = "join_friend_select_user";
		public static string joinFriendExitQueue = "join_friend_exit_queue";

		/// <summary>
		/// The X in these values is uppercase, so case-sensitive comparisons must use sale_X2_
		/// exactly.
		/// </summary>
		public static string saleX2ContestDialogOpened = "sale_X2_contest_dialog_opened";
		public static string saleX2StickersDialogOpened = "sale_X2_stickers_dialog_opened";
		public static string saleX2ClansDialogOpened = "sale_X2_clans_dialog_opened";

		public static string stickersBoostersReceive = "stickers_boosters_receive";
		public static string stickersBoostersHelpView = "stickers_boosters_help_view";
		public static string stickersBoostersDialogView = "stickers_boosters_dialog_view";

		// переводчик
		public static string translatorOpen = "translator_open";
		public static string translatorTutorialOpen = "translator_tutorial_open";
		
		public static string actionLeagueDialogOpened = "action_league_dialog_opened";

		public static string sessionLog = "session_log"; // краш репорт на бэкенде

		// гугл хак
		public static string googleSexSelected = "google_sex_selected";
		public static string googleOtherDataSelected = "google_other_data_selected";
		
		/// <summary>
		/// These share the md_ prefix. Filtering on md_auth_ matches the open, login-click and
		/// close events, but not md_register_click or md_enter_data.
		/// </summary>
		public static string mdAuthOpen = "md_auth_open";
		public static string mdRegisterClick = "md_register_click";
		public static string mdEnterData = "md_enter_data";
		public static string mdAuthLoginClick = "md_auth_login_click";
		public static string mdAuthClose = "md_auth_close";

		public static string interactionContactClick = "interaction_contact_click";
		public static string interactionContactOffline = "interaction_contact_offline";
		
		//super_vip
		public static string sVipRefuseClick = "s_vip_refuse_click";
		/// <summary>
		/// The three refuse events share s_vip_refuse_, and the two widget events share
		/// s_vip_widget_.
		/// </summary>
		public static string sVipRefusePopupShow = "s_vip_refuse_popup_show";
		public static string sVipRefuseAnswer = "s_vip_refuse_answer";
		public static string sVipWidgetChange = "s_vip_widget_change";
		public static string sVipWidgetClick = "s_vip_widget_click";

	}

	/// <summary>
	/// GrafanaChannel.SendPerformance does not read these names. It always sends the fixed event
	/// names time_perf and fps_perf and puts each entry's id in val.
	/// </summary>
	public static class PerformanceKeys
	{
		public static string gameLoadingTime = "game_loading_time";
		public static string screenLoadingTime = "screen_loading_time";
		public static string dialogLoadingTime = "dialog_loading_time";

		/// <summary>
		/// The values use the short form avg_fps, while the field names spell out AverageFPS.
		/// </summary>
		public static string averageFPS = "avg_fps";
		public static string screenAverageFPS = "screen_avg_fps";
	}
}
