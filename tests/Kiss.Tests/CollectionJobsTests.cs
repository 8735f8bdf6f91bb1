/*
 * Runs the whole game through Engine and a Game fixture with a fake server, and checks the sticker
 * album, inventory, league, club league, contest and action league flows end to end. Each test
 * starts in the lobby and sends text commands such as press and click. It reads the screen as a
 * text dump, asserts on substrings of it, and pushes server events through game.server.Push.
 * Game.Answering sets canned replies for API paths, and game.Sent and game.Count check what the
 * client posted. Engine.RunUntil runs the game until a condition holds or its time limit passes,
 * returning whether the condition held.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Kiss.IAP;
using Kiss.Network;
using Kiss.Stats;
using Kiss.UI;
using Kiss.UI.ActionLeague;
using Kiss.UI.Albums;
using Kiss.UI.Contest;
using Kiss.UI.Dialogs;
using Kiss.UI.Inventory;
using Kiss.UI.Leagues;
using Newtonsoft.Json;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class CollectionJobsTests
	{
		/// <summary>
		/// Returns the screen text from the first _linePlaceholder onward, or an empty string when
		/// the marker is absent, so exchange-button checks look only at what follows that marker.
		/// </summary>
		private static string Line(string screen)
		{
			int at = screen.IndexOf("_linePlaceholder");
			return at < 0 ? "" : screen.Substring(at);
		}

		/// <summary>
		/// Reads the current screen and cuts it from the first occurrence of name up to the next
		/// end marker after it, giving an empty string if either is missing. For example,
		/// Item("EffectView(Clone)", "_titleText") keeps only that view's lines before its title,
		/// so a check for _selectedCheckmark applies to that one view.
		/// </summary>
		private static string Item(string name, string end)
		{
			string screen = Engine.Input("screen");
			int at = screen.IndexOf(name);
			int stop = at < 0 ? -1 : screen.IndexOf(end, at);
			return stop < 0 ? "" : screen.Substring(at, stop - at);
		}

		[Fact]
		public void AlbumShowsTheStickersAndExchangesACompletedCollection()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnAlbumsButtonPressed");
				game.WaitFor<AlbumScreenView>();
				Engine.RunFor(0.5f);
				string screen = Engine.Input("screen");
				Assert.Contains("\"Summer album\"", screen);
				// The exchange button must not be shown yet; it is expected only after sticker 12
				// is pushed below.
				Assert.DoesNotContain("_exchangeBtn [button]", Line(screen));

				game.server.Push("sticker_received", "{\"user_id\":42,\"sticker_id\":12}");
				Assert.True(Engine.RunUntil(() => Line(Engine.Input("screen")).Contains("_exchangeBtn [button]"), 5f));
				Engine.Input("press AlbumStickersLine.OnExchangePressed");
				// The exchange request must name collection 1, after which the line shows the info
				// button instead of the exchange button.
				Assert.True(Engine.RunUntil(() => game.Sent("api/sticker/exchange", "\"collection_id\":1"), 5f));
				Assert.True(Engine.RunUntil(() => Line(Engine.Input("screen")).Contains("_exchangeInfoBtn [button]"), 5f));
			}
		}

		[Fact]
		public void AlbumsPromoLeadsToTheAlbumPackWhosePurchaseIsDeclinedUnpaidAndVerifiedWhenPaid()
		{
			// These smart options queue the album promo popup and describe one collection, Hearts,
			// made of stickers 11 and 12. They also add a 0.99 coin pack whose sale bonus holds 3
			// of product 13, and the sticker reply names that pack as the album offer.
			string options = "{\"popups\":[\"album_may2\"],\"albums\":{\"name\":\"Summer album\",\"remain_time\":86400,\"promo\":{\"title\":\"Summer stickers\",\"promo_description\":\"Collect them\",\"promo_image\":\"\"},"
				+ "\"actions\":[{\"action_id\":1},{\"action_id\":2}],\"collections\":[{\"collection_id\":1,\"name\":\"Hearts\",\"stickers\":[{\"id\":11},{\"id\":12}],\"prizes\":{}}]},"
				+ "\"products\":{\"coins\":{\"packs\":[{\"sku\":\"coins_100\",\"count\":100,\"price\":0.99,\"stickers\":[],\"sale_bonus\":{\"products\":[{\"productId\":13,\"count\":3}]}}]},\"vips\":[]}}";
			using (var game = Game.Answering(("api/SmartOptions/get", options), ("api/sticker/get", "{\"offer_pack\":\"coins_100\"}")))
			{
				game.StartInLobby();
				game.WaitFor<AlbumsPromoDialogView>();
				Assert.Contains("_title \"Summer stickers\"", Engine.Input("screen"));
				Engine.Input("press AlbumsPromoDialogView.OnToAlbumsBtnPressed");
				game.WaitFor<AlbumBankPack>();
				// The sticker count of 3 on the pack is the count of its sale bonus product.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_stickerCount \"3\""), 5f));
				Engine.Input("press AlbumBankPack.OnAlbumStickerIconPressed");
				Assert.Contains("_description \"AlbumsSticker\"", Engine.Input("screen"));

				// No purchase has been allowed through Billing yet, so this press must leave the
				// buy button in place and post no Google Play verification.
				Engine.Input("press AlbumBankPack.OnBuyButtonPressed");
				Engine.RunFor(0.5f);
				Assert.Contains("_buyButton [button]", Engine.Input("screen"));
				Assert.False(game.Sent("api/payment/googlePlay"));

				// From here the fake server accepts payments, and Billing is given a Google Play
				// receipt for coins_100, so the next press should go through.
				game.server.paymentsVerified = true;
				Billing.AllowNextPurchase(JsonConvert.SerializeObject(new { store = "GooglePlay", transactionID = "order-1", payload = JsonConvert.SerializeObject(new { json = "{\"orderId\":\"order-1\",\"productId\":\"coins_100\"}", signature = "s" }) }));
				Engine.Input("press AlbumBankPack.OnBuyButtonPressed");
				// The googlePlay check runs right after get_coin_packs is seen, so the
				// verification must have been posted no later than the coin pack reload.
				Assert.True(Engine.RunUntil(() => game.Sent("api/payment/get_coin_packs"), 5f));
				Assert.True(game.Sent("api/payment/googlePlay", "coins_100"));
				game.server.Push("sticker_received", "{\"user_id\":42,\"sticker_id\":12}");
				Assert.True(Engine.RunUntil(() => Line(Engine.Input("screen")).Contains("_exchangeBtn [button]"), 5f));
			}
		}

		[Fact]
		public void StickersBoosterFromTheLobbySlideUncoversTheBoughtSticker()
		{
			// The status reply sets the player's money to 40.
			using (var game = Game.Answering(("status", "{\"money\":40}")).StartInLobby())
			{
				Engine.Input("click _salePrefab(Clone)/_button");
				game.WaitFor<StickersBoostersDialogView>();
				Assert.Contains("\"Buy for 50\"", Engine.Input("screen"));
				Engine.Input("press StickersBoostersDialogView.OnBuyPressed");
				game.WaitFor<MessageDialogView>();
				// A balance of 40 against a price of 50 gives the shortfall of 10 shown in the
				// message.
				Assert.Contains("\"You are short of 10 Coins", Engine.Input("screen"));
				Engine.Input("click MessageDlg(Clone)/_button");
				Assert.True(Engine.RunUntil(() => !Game.Shows<MessageDialogView>(), 5f));
				game.server.Push("sticker_received", "{\"user_id\":42,\"sticker_id\":11}");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_description \"You got a sticker"), 5f));

				// A pushed prize of type 1 with count 100 must raise the 40 coins to 140, which is
				// above the 50 price, so the second buy press reaches api/sticker/buy_booster.
				game.server.Push("prizes.received", "{\"products\":[{\"type\":1,\"count\":100}]}");
				Assert.True(Engine.RunUntil(() => PlayerStats.readOnly.money == 140, 5f));
				Engine.Input("press StickersBoostersDialogView.OnBuyPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/sticker/buy_booster"), 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_rarenessText \"Common\""), 5f));
			}
		}

		[Fact]
		public void InventoryEquipsAndTakesOffAHat()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnInventoryButtonPressed");
				game.WaitFor<InventoryScreenView>();
				Engine.RunFor(0.3f);
				// The first hat shown starts unequipped, so its button reads Equip, and equipping
				// it must post id 7.
				Engine.Input("press ExpiredGoodView.OnPressed");
				Engine.RunFor(0.3f);
				Assert.Contains("_wearButtonText \"Equip\"", Engine.Input("screen"));
				Engine.Input("click _wearButton");
				Assert.True(Engine.RunUntil(() => game.Sent("api/inventory_hats/activate", "\"id\":\"7\""), 5f));
				Assert.Contains("_selectedCheckmark", Engine.Input("screen"));

				// Pressing the same hat again now offers Unequip, and using that button must post
				// deactivate and clear the checkmark.
				Engine.Input("press ExpiredGoodView.OnPressed");
				Engine.RunFor(0.3f);
				Assert.Contains("_wearButtonText \"Unequip\"", Engine.Input("screen"));
				Engine.Input("click _wearButton");
				Assert.True(Engine.RunUntil(() => game.Sent("api/inventory_hats/deactivate"), 5f));
				Assert.DoesNotContain("_selectedCheckmark", Engine.Input("screen"));
			}
		}

		[Fact]
		public void InventoryEquipsAnEffectAndAnActionFrameAndFollowsThePushedActivation()
		{
			// These options enable room enter effect 1 and two action frames, 21 and 22, with 21
			// bound to action 1 at cost 5. The effects reply lists effect 1 as owned, and the bags
			// reply gives frame 21 a finish time and frame 22 none.
			string options = "{\"effectsEnabled\":true,\"effects\":{\"template\":\"\",\"room_enter_effect\":[{\"effectId\":1,\"rarity\":1}]},\"unique_animation_items_enabled\":true,"
				+ "\"unique_animation_items\":[{\"name\":\"Action frames\",\"type\":\"frames\",\"actions_images\":\"\",\"items\":[{\"id\":\"21\",\"type\":\"frames\",\"action_id\":1,\"action_cost\":5}]}],"
				+ "\"inventory\":[{\"type\":\"frames\",\"template\":\"\",\"items\":[{\"id\":\"21\",\"type\":\"frames\",\"rarity\":1},{\"id\":\"22\",\"type\":\"frames\",\"rarity\":1}]}]}";
			using (var game = Game.Answering(("api/SmartOptions/get", options), ("api/inventory/effects", "{\"result\":{\"room_enter_effect\":[{\"effectId\":1}]}}"),
				("api/inventory/bags", "{\"result\":[{\"type\":\"frames\",\"states\":[{\"id\":\"21\",\"type\":\"frames\",\"finish_time\":1893456000},{\"id\":\"22\",\"type\":\"frames\"}]}]}")))
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnInventoryButtonPressed");
				game.WaitFor<InventoryScreenView>();
				Engine.RunFor(0.3f);
				// The Room Enter category comes from the room_enter_effect list in the options.
				Assert.Contains("_categoryName \"Room Enter\"", Engine.Input("screen"));
				Engine.Input("press CategoryView.OnPressed");
				Engine.RunFor(0.5f);
				Engine.Input("press EffectView.OnPressed");
				Engine.Input("press EffectView.ShowPreviewDialog");
				game.WaitFor<PreviewEffectDialogView>(5f);
				// The equip button is checked only inside the preview dialog's part of the screen,
				// because other views may also print one.
				Assert.Contains("_equipButton [button]", Item("PreviewEffectDlg(Clone)", "_place"));
				Engine.Input("press PreviewEffectDialogView.OnEquipPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/inventory_effects/activate", "\"effect_id\":1"), 5f));
				Assert.True(Engine.RunUntil(() => Item("EffectView(Clone)", "_titleText").Contains("_selectedCheckmark"), 5f));
				Assert.DoesNotContain("_equipButton", Item("EffectView(Clone)", "_titleText"));

				// The first action item view starts unselected, before frame 21 is equipped below.
				Assert.DoesNotContain("_selectedCheckmark", Item("ActionItemView(Clone)", "_titleText"));
				Engine.Input("press ActionItemView.ShowPreviewDialog");
				game.WaitFor<PreviewActionFrameDialogView>(5f);
				Engine.Input("press PreviewActionFrameDialogView.Hide");
				Assert.True(Engine.RunUntil(() => !Game.Shows<PreviewActionFrameDialogView>(), 5f));
				Engine.Input("press ActionItemView.OnPressed");
				Engine.Input("press ActionItemView.Equip");
				Assert.True(Engine.RunUntil(() => game.Sent("api/inventory_frames/activate", "\"id\":\"21\""), 5f));
				Assert.True(Engine.RunUntil(() => Item("ActionItemView(Clone)", "_titleText").Contains("_selectedCheckmark"), 5f));
				// A push activating frame 22 for the local user must clear the checkmark from the
				// view that was just equipped, since only one frame is active at a time.
				game.server.Push("inventory.activated", "{\"user_id\":42,\"goods\":{\"id\":\"22\",\"type\":\"frames\"}}");
				Assert.True(Engine.RunUntil(() => !Item("ActionItemView(Clone)", "_titleText").Contains("_selectedCheckmark"), 5f));
			}
		}

		[Fact]
		public void LeaguePanelOpensTheLeagueTableWithMyPlaceAndPoints()
		{
			// One league group in which Anna holds place 1 with 40 points and the local user, id
			// 42, holds place 2 with 30. Its prizes are 300 of product 1, 2 of product 4 and 3 of
			// product 2.
			string group = "{\"group\":[{\"levelPlaceId\":1,\"visible\":true,\"prizes\":{\"products\":[{\"productId\":1,\"count\":300},{\"productId\":4,\"count\":2},{\"productId\":2,\"count\":3}]},\"list\":[{\"placeId\":1,\"points\":40,\"extra_points\":40,\"user\":{\"userId\":43,\"firstName\":\"Anna\"}},{\"placeId\":2,\"points\":30,\"user\":{\"userId\":42,\"firstName\":\"Local User\"}}]}]}";
			using (var game = Game.Answering(("api/league/getAll", group)).StartInLobby())
			{
				Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
				game.WaitFor<LeaguesScreenView>();
				Assert.True(Engine.RunUntil(() => game.Sent("api/league/getAll"), 5f));
				Engine.RunFor(0.5f);
				string screen = Engine.Input("screen");
				Assert.Contains("_nameCaption \"Anna\"", screen);
				Assert.Contains("_pointsCaption \"40\"", screen);
				Assert.Contains("_placeCaption \"5\"", screen);
				Assert.Contains("_coinsAmount \"300\"", screen);

				// Leaving and reopening the league screen checks that the table is filled again on
				// a second visit.
				Engine.Input("press LeaguesScreenView.OnBackPressed");
				game.WaitFor<LobbyScreenView>();
				Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
				game.WaitFor<LeaguesScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_nameCaption \"Anna\""), 5f));
				Engine.Input("press LeaguePlacesGroup.OnPrizesPressed");
				// The prizes popup lists products 4 and 2 with counts 2 then 3, in reply order.
				// The 300 of product 1 is shown as _coinsAmount above.
				Assert.Contains("_products\n      Product\n        RemoteRawImage\n        Text \"2\"\n      Product(Clone)\n        RemoteRawImage\n        Text \"3\"", Engine.Input("screen"));

				Engine.Input("press LeaguesScreenView.OnStarsHelpPressed");
				game.WaitFor<StarsHelpDialogView>();
			}
		}

		[Fact]
		public void PushedLeagueRewardIsCollectedFromTheLeaguePanel()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				// Two rewards for league 1, for places 2 and 3, must each get their own dialog,
				// one after the other.
				game.server.Push("league.reward", "{\"league_data\":{\"leagueId\":1,\"status\":2,\"rewards\":[{\"prevLeagueId\":1,\"lastPlace\":2,\"prizes\":{\"products\":[{\"productId\":1,\"count\":300}]}},"
					+ "{\"prevLeagueId\":1,\"lastPlace\":3,\"prizes\":{\"products\":[{\"productId\":1,\"count\":200}]}}]}}");
				Engine.RunFor(0.5f);
				Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
				game.WaitFor<LeagueRewardDialogView>();
				Assert.Contains("\"You get reward for 2 place in Bronze league\"", Engine.Input("screen"));
				Engine.Input("press LeagueRewardDialogView.OnShowHelpPressed");
				game.WaitFor<StarsHelpDialogView>();
				Engine.Input("press StarsHelpDialogView.Hide");
				Assert.True(Engine.RunUntil(() => !Game.Shows<StarsHelpDialogView>(), 5f));
				Engine.Input("press LeagueRewardDialogView.OnGetRewardPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/league/givePrizes", "\"leagueId\":1"), 5f));
				// The second reward's dialog is expected only after the first reward has been
				// collected.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("\"You get reward for 3 place in Bronze league\""), 10f), "the second reward was not shown");
				Engine.RunFor(2.5f);
				Engine.Input("press LeagueRewardDialogView.OnGetRewardPressed");
				// One givePrizes call is posted per reward, two in all, after which no reward
				// dialog remains.
				Assert.True(Engine.RunUntil(() => game.Count("api/league/givePrizes") == 2, 5f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<LeagueRewardDialogView>(), 10f));
			}
		}

		[Fact]
		public void PushedLeagueLootboxIsOpenedFromTheLeaguePanel()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				// The prize here is a loot box rather than products, so the panel opens the league
				// finish dialog instead of the reward dialog.
				game.server.Push("league.reward", "{\"league_data\":{\"leagueId\":1,\"status\":2,\"rewards\":[{\"prevLeagueId\":1,\"lastPlace\":1,\"prizes\":{\"loot_box\":1},\"users\":[{\"score\":40,\"profile\":{\"userId\":42,\"firstName\":\"Local User\"}}]}]}}");
				Engine.RunFor(0.5f);
				Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
				game.WaitFor<LeagueFinishDialogView>();
				Engine.RunFor(0.3f);
				Assert.Contains("_leagueName \"Bronze league\"", Engine.Input("screen"));
				Engine.Input("click _getRewardsBtn");
				Assert.True(Engine.RunUntil(() => game.Sent("api/league/getRewards", "\"league_id\":1"), 5f));
				// Opening the rewards posts league_id 1, and the cost text must then read 500
				// coins.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_rewardCostText \":coins: 500\""), 5f));
			}
		}

		[Fact]
		public void NewLeagueStarsGroupIsShownAtTheStartAndMarkedSeen()
		{
			// The stars group ranks the local user first with 2 stars and Anna second with 1.
			using (var game = Game.Answering(("api/league/get_stars_group", "{\"group\":[{\"profile\":{\"userId\":42,\"firstName\":\"Local User\"},\"stars\":2,\"points\":30},{\"profile\":{\"userId\":43,\"firstName\":\"Anna\"},\"stars\":1,\"points\":20}]}")))
			{
				game.StartInLobby();
				Assert.True(Engine.RunUntil(() => game.Sent("api/league/get_stars_group"), 5f));
				Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
				game.WaitFor<LeaguesScreenView>();
				Engine.Input("press LeaguesScreenView.OnBackPressed");
				game.WaitFor<LobbyScreenView>();
				// The stars dialog is awaited once the player is back in the lobby after visiting
				// the league screen.
				game.WaitFor<LeagueStarsDialogView>();
				string screen = Engine.Input("screen");
				Assert.Contains("1 place", screen);
				Assert.Contains("_nameCaption \"Anna\"", screen);
				Engine.Input("press LeagueStarsDialogView.OnHelpPressed");
				game.WaitFor<StarsHelpDialogView>();
				Engine.Input("press StarsHelpDialogView.Hide");
				Assert.True(Engine.RunUntil(() => !Game.Shows<StarsHelpDialogView>(), 5f));
				// Confirming the dialog must mark the group as seen on the server.
				Engine.Input("press LeagueStarsDialogView.OnGetStartsPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/league/seen_stars_group"), 5f));
			}
		}

		[Fact]
		public void ClubLeagueShowsTheClubsTableAndItsRewardIsCollected()
		{
			// One club league, id 1, named Wood clubs with a limit of 150, and a state placing the
			// player's club in it with a day left.
			string leagues = "{\"clan_league\":{\"leagues\":[{\"league_id\":1,\"name\":\"Wood clubs\",\"limit\":150,\"prizes\":[]}]},\"clan_league_state\":{\"league_id\":1,\"time_left\":86400,\"status\":0}}";
			using (var game = Game.Answering(("api/SmartOptions/get", leagues)).StartInLobby())
			{
				Engine.Input("press ClubLeagueStatPanel.OnPressed");
				game.WaitFor<ClanLeagueScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_nameCaption \"Early Birds\""), 5f));
				Assert.Contains("_currentLeagueCaption \"Wood clubs\"", Engine.Input("screen"));
				// The club row is printed as name, members and points on consecutive lines, so
				// this substring pins all three to the same club.
				Assert.Contains("_nameCaption \"Night Owls\"\n          _userAmountCaption \"1/20\"\n          _pointsCaption \"120\"", Engine.Input("screen"));
				Engine.Input("press ClanLeagueScreenView.OnBackPressed");
				game.WaitFor<LobbyScreenView>();
				// The lobby widget is a second way into the same club league screen.
				Engine.Input("press ClubLeagueLobbyWidget.OnPress");
				game.WaitFor<ClanLeagueScreenView>(5f);
				Engine.Input("press ClanLeagueScreenView.OnBackPressed");
				game.WaitFor<LobbyScreenView>();

				// A club league reward for place 1 in league 1 makes the stat panel open the
				// rewards dialog instead of the table, and collecting it must post league_id 1.
				game.server.Push("clanLeague.reward", "{\"clan_league_rewards\":{\"level\":{\"place\":1,\"leagueId\":1,\"leagueLevel\":1},\"prizes\":{\"products\":[{\"productId\":1,\"count\":1000}]}}}");
				Engine.RunFor(0.5f);
				Engine.Input("press ClubLeagueStatPanel.OnPressed");
				game.WaitFor<ClanLeagueRewardsDialogView>();
				Assert.Contains("1 place</color> in Wood clubs", Engine.Input("screen"));
				Engine.Input("press ClanLeagueRewardsDialogView.OnGetRewardPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/clan/get_prizes", "\"league_id\":1"), 5f));
			}
		}

		[Fact]
		public void ContestPanelOpensTheContestTable()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("press ContestStatPanel.OnPressed");
				game.WaitFor<ContestScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_nameText \"Anna\""), 5f));
				string screen = Engine.Input("screen");
				Assert.Contains("_contestNameText \"Kiss marathon\"", screen);
				Assert.Contains("_pointsText \"50\"", screen);
			}
		}

		[Fact]
		public void FinishedContestRewardIsAcceptedFromTheContestPanel()
		{
			// The state holds a running contest, c2, and an unclaimed reward of 500 of product 1
			// for place 1 in contest c1.
			string state = "{\"contest\":{\"id\":\"c2\",\"name\":\"Kiss marathon\",\"finish_time\":1893456000,\"rewards\":[]},\"users\":[],"
				+ "\"rewards\":[{\"contest_id\":\"c1\",\"contest_code\":\"c1\",\"rewards\":{\"place\":1,\"products\":[{\"productId\":1,\"count\":500}]}}]}";
			using (var game = Game.Answering(("api/contest/get_state", state)))
			{
				game.StartInLobby();
				Engine.Input("press ContestStatPanel.OnPressed");
				game.WaitFor<ContestRewardsDialogView>();
				// The dialog must show the running contest's name, Kiss marathon, although the
				// reward belongs to c1, which has no name in the reply.
				Assert.Contains("1 place in the event \"Kiss marathon\"", Engine.Input("screen"));
				Engine.Input("press ContestRewardsDialogView.OnGetRewardPressed");
				// Money is checked right after the press and before any request is awaited, so the
				// reward must be credited on the press itself.
				Assert.Equal(2000ul, PlayerStats.readOnly.money);
				Assert.True(Engine.RunUntil(() => game.Sent("api/contest/accept_prize", "\"id\":\"c1\""), 5f));
			}
		}

		[Fact]
		public void ActionLeagueGivesARoleAndCountsThePoints()
		{
			// The player starts with role 0 in a league that is still preparing.
			string me = "{\"actions_state\":{\"role\":0,\"is_prepare\":true,\"timeout\":1893456000}}";
			string users = "{\"contest\":{\"id\":\"a1\",\"limit\":5,\"finish_time\":1893456000,\"is_prepare\":true,\"rewards\":[{\"place\":1,\"products\":[]}]},\"users\":[{\"place\":1,\"user\":{\"userId\":43,\"firstName\":\"Anna\",\"contest_points\":10}},{\"place\":2,\"user\":{\"userId\":42,\"firstName\":\"Local User\",\"contest_points\":6}}]}";
			using (var game = Game.Answering(("api/me/get", me), ("api/contest/get_action_state", users)))
			{
				game.StartInLobby();
				Engine.RunFor(0.3f);
				// A role push for user 42, the local user, must announce the Kisser role in the
				// lobby.
				game.server.Push("actions.got_role", "{\"role\":1,\"user_id\":42}");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_roleText \"You have a new role: <b>Kisser</b>\""), 5f));
				Engine.Input("click actionLeagueButton/_button");
				game.WaitFor<ActionLeaguesScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_contestNameText \"You're in the action league\""), 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_name \"Anna\""), 5f));
				// The local user is at place 2 in the reply, behind Anna.
				Assert.Contains("_placeIcon\n    _place \"2.\"", Engine.Input("screen"));

				// A points push of 7 for the local user must show up later as the profile's point
				// count.
				game.server.Push("action_contest.points", "{\"contest_points\":7,\"userId\":42}");
				Engine.RunFor(0.3f);
				Engine.Input("click ActionLeaguesScreenView/_backButton");
				game.WaitFor<LobbyScreenView>();
				Engine.Input("press ProfilePanel.OnProfilePressed");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_pointsCountText \"7\""), 5f));

				// Once the role text has gone, a role push for user 43 must not bring it back,
				// because only the local user's own role is announced.
				Assert.True(Engine.RunUntil(() => !Engine.Input("screen").Contains("_roleText"), 10f));
				game.server.Push("actions.got_role", "{\"role\":1,\"user_id\":43}");
				Assert.False(Engine.RunUntil(() => Engine.Input("screen").Contains("_roleText"), 2f), "another player's role was announced as mine");
			}
		}

		/// <summary>
		/// Gives the count of a sticker in the first collection of the player's albums, or 0 when
		/// that id is absent, as for the unknown id 99.
		/// </summary>
		private static int Stickers(int stickerId)
		{
			var sticker = PlayerStats.readOnly.albums.collections[0].stickers.FirstOrDefault(x => x.stickerId == stickerId);
			return sticker == null ? 0 : sticker.count;
		}

		[Fact]
		public void ReceivedStickersAreCountedIntoCompleteCollectionsAndUnknownOnesAreIgnored()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Assert.True(Engine.RunUntil(() => PlayerStats.readOnly.albums.collections != null, 5f));
				game.server.Push("sticker_received", "{\"user_id\":42,\"sticker_id\":12}");
				game.server.Push("sticker_received", "{\"user_id\":42,\"sticker_id\":99}");
				game.server.Push("sticker_collection_completed", "{\"user_id\":42,\"collection_id\":1}");
				Assert.True(Engine.RunUntil(() => PlayerStats.readOnly.albums.collectedCollections == 1, 5f));
				// After one push of sticker 12, sticker 11 stands at 2 and sticker 12 at 1.
				// Sticker 99 was never added, and the completion push raised collectedCollections
				// to 1.
				Assert.Equal(new[] { 2, 1, 0 }, new[] { Stickers(11), Stickers(12), Stickers(99) });

				// Completing the same collection a second time counts again, bringing the total to
				// 2.
				game.server.Push("sticker_received", "{\"user_id\":42,\"sticker_id\":12}");
				game.server.Push("sticker_collection_completed", "{\"user_id\":42,\"collection_id\":1}");
				Assert.True(Engine.RunUntil(() => PlayerStats.readOnly.albums.collectedCollections == 2, 5f));
			}
		}

		[Fact]
		public void FailedExchangeGivesTheStickersBack()
		{
			// The exchange.error answer makes the exchange request fail with busy. Collection 1
			// here offers frame f9 as its prize, which must not be granted.
			using (var game = Game.Answering(("api/sticker/exchange.error", "{\"error\":\"busy\"}"), ("api/SmartOptions/get", "{\"albums\":{\"name\":\"Summer album\",\"remain_time\":86400,"
				+ "\"collections\":[{\"collection_id\":1,\"name\":\"Hearts\",\"stickers\":[{\"id\":11},{\"id\":12}],\"prizes\":{\"goods\":[{\"type\":\"frame\",\"item_id\":\"f9\",\"frame_level\":1}]}}]}}")))
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnAlbumsButtonPressed");
				game.WaitFor<AlbumScreenView>();
				// The sticker push below is made only after api/sticker/get has been sent twice.
				Assert.True(Engine.RunUntil(() => game.Count("api/sticker/get") == 2, 5f));
				Engine.RunFor(0.3f);
				game.server.Push("sticker_received", "{\"user_id\":42,\"sticker_id\":12}");
				Assert.True(Engine.RunUntil(() => Line(Engine.Input("screen")).Contains("_exchangeBtn [button]"), 5f));

				Engine.Input("press AlbumStickersLine.OnExchangePressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/sticker/exchange"), 5f));
				Engine.RunFor(0.5f);
				// After the failed exchange the counts are back at 2 and 1. Frame f9 is not in the
				// frames bag, and the exchange button is offered again.
				Assert.Equal(new[] { 2, 1 }, new[] { Stickers(11), Stickers(12) });
				Assert.DoesNotContain(PlayerStats.readOnly.inventory.framesBag.goods, good => good.id == "f9");
				Assert.Contains("_exchangeBtn [button]", Line(Engine.Input("screen")));
			}
		}

		[Fact]
		public void ContestPlacesAboveTheLimitTakeTheRewardsOfTheirRank()
		{
			// Four users hold places 1 to 4, and only places 1 and 2 carry rewards. Vera at place
			// 4 has 30 points, more than the local user at place 3, so the order follows place
			// rather than points.
			string state = "{\"users\":["
				+ "{\"place\":1,\"user\":{\"userId\":43,\"firstName\":\"Anna\",\"contest_points\":50}},"
				+ "{\"place\":2,\"user\":{\"userId\":44,\"firstName\":\"Boris\",\"contest_points\":40}},"
				+ "{\"place\":3,\"user\":{\"userId\":42,\"firstName\":\"Local User\",\"contest_points\":5}},"
				+ "{\"place\":4,\"user\":{\"userId\":45,\"firstName\":\"Vera\",\"contest_points\":30}}],"
				+ "\"contest\":{\"id\":\"c1\",\"name\":\"Kiss marathon\",\"limit\":10,\"finish_time\":1893456000,\"rewards\":["
				+ "{\"place\":1,\"products\":[{\"productId\":1,\"count\":500}]},{\"place\":2,\"products\":[{\"productId\":1,\"count\":300}]}]}}";
			using (var game = Game.Answering(("api/contest/get_state", state)))
			{
				game.StartInLobby();
				Engine.Input("press ContestStatPanel.OnPressed");
				game.WaitFor<ContestScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_nameText \"Vera\""), 5f));

				// Splitting the screen at each subgroup widget and dropping the text before the
				// first gives one string per group. That makes three groups: place 1 with 500,
				// place 2 with 300, and one shared group for the unrewarded places 3 and 4.
				string[] groups = Engine.Input("screen").Split("ContestSubgroupWidget(Clone)").Skip(1).ToArray();
				Assert.Equal(3, groups.Length);
				Assert.Contains("_count \"500\"", groups[0]);
				Assert.Contains("_nameText \"Anna\"", groups[0]);
				Assert.Contains("_count \"300\"", groups[1]);
				Assert.Contains("_nameText \"Boris\"", groups[1]);
				Assert.Contains("_nameText \"Local User\"", groups[2]);
				Assert.Contains("_nameText \"Vera\"", groups[2]);
				// The group header is the text before its first _nameText, and it must hold no
				// _count because places 3 and 4 have no reward.
				Assert.DoesNotContain("_count", groups[2].Split("_nameText")[0]);
			}
		}

		[Fact]
		public void LeagueRewardTextFollowsThePlaceAndThePassingScore()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				// Three rewards: place 1 in league 1 with products, place 7 in league 2 with score
				// 20, and place 9 in league 2 with score 4. texts holds the line each one must
				// show, matched by index.
				string[] rewards =
				{
					"{\"prevLeagueId\":1,\"lastPlace\":1,\"prizes\":{\"products\":[{\"productId\":1,\"count\":300}]}}",
					"{\"prevLeagueId\":2,\"lastPlace\":7,\"prizes\":{},\"users\":[{\"score\":20,\"profile\":{\"userId\":42}}]}",
					"{\"prevLeagueId\":2,\"lastPlace\":9,\"prizes\":{},\"users\":[{\"score\":4,\"profile\":{\"userId\":42}}]}"
				};
				// Score 20 earns the honorable-place text, while score 4 falls short of the
				// passing score, shown as 10.
				string[] texts = { "You get reward for 1 place in Bronze league", "You took an honorable 7 place in Silver", "did not score a passing score :heart:10" };
				for (int i = 0; i < rewards.Length; i++)
				{
					// Every push uses leagueId 1; the league named in the text follows
					// prevLeagueId, with 1 read as Bronze and 2 as Silver.
					game.server.Push("league.reward", "{\"league_data\":{\"leagueId\":1,\"status\":2,\"rewards\":[" + rewards[i] + "]}}");
					Engine.RunFor(0.3f);
					Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
					game.WaitFor<LeagueRewardDialogView>();
					Assert.Contains(texts[i], Engine.Input("screen"));
					Engine.Input("press LeagueRewardDialogView.OnGetRewardPressed");
					// Each dialog must close before the next push so that the next WaitFor meets
					// the new dialog.
					Assert.True(Engine.RunUntil(() => !Game.Shows<LeagueRewardDialogView>(), 10f));
				}
			}
		}

		[Fact]
		public void ActionLeagueStageEndsWithItsTimerAndTakesTheRoleBack()
		{
			// The player starts in the running stage a1 with role 1 and a timeout set.
			using (var game = Game.Answering(("api/me/get", "{\"actions_state\":{\"role\":1,\"is_prepare\":false,\"event\":\"a1\",\"timeout\":1893456000}}")))
			{
				game.StartInLobby();
				// The finish time is set 3 s from now, after start-up, so the timer shows 1 to 3
				// seconds and runs out within the 6 s wait below.
				long finish = DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3;
				game.Answer("api/contest/get_action_state", "{\"contest\":{\"id\":\"a1\",\"limit\":5,\"finish_time\":" + finish + ",\"rewards\":[]}}");
				Engine.Input("click actionLeagueButton/_button");
				game.WaitFor<ActionLeaguesScreenView>();
				Assert.True(Engine.RunUntil(() => Regex.IsMatch(Engine.Input("screen"), "_contestTimer \"[1-3]s\\.\""), 5f));
				// The role is still held while the timer runs.
				Assert.Equal(1, PlayerStats.readOnly.profile.actionState.roleIdInActionLeague);

				// When the stage timer ends, the role, the timeout and the event name must all be
				// reset to 0, 0 and empty.
				Assert.True(Engine.RunUntil(() => PlayerStats.readOnly.profile.actionState.roleIdInActionLeague == 0, 6f));
				Assert.Equal(0ul, PlayerStats.readOnly.profile.actionState.timeoutOfActionLeague);
				Assert.Equal(string.Empty, PlayerStats.readOnly.profile.actionState.actionEventName);
			}
		}
	}
}
