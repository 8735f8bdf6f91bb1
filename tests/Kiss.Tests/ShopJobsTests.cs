/*
 * End-to-end tests of the shop and promotion flows: the coin bank, payment verification and its
 * store of unreleased payments, the wheel of fortune, VIP and magic-box purchases, server-pushed
 * offers and the sale dialogs. Each test starts a Game against a scripted server, usually through
 * StartInLobby, which waits for the lobby and for MobilePayments to finish initializing before any
 * purchase is tried. Tests then drive the UI with Engine.Input commands and advance engine time
 * with RunFor or RunUntil. They check the text dump returned by the "screen" command and the
 * server's request counts and log. In these tests a store purchase goes through after
 * Billing.AllowNextPurchase is handed a receipt from Receipt, and presses without one are checked
 * by AssertDeclinedUnpaid to stop short of the server.
 */
using System;
using System.IO;
using System.Linq;
using Kiss.Host;
using Kiss.IAP;
using Kiss.Network;
using Kiss.Stats;
using Kiss.UI;
using Kiss.UI.CoinsStore;
using Kiss.UI.Dialogs;
using Kiss.UI.Dialogs.MagicBoxes;
using Kiss.UI.Leagues;
using Kiss.UI.Room;
using Kiss.UI.Vip;
using Kiss.UI.WheelOfFortune;
using Newtonsoft.Json;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class ShopJobsTests
	{
		/// <summary>
		/// Builds a store receipt for a SKU as three nested JSON layers. The order object is
		/// serialized to a string; that string plus a signature becomes the payload object; the
		/// payload string then sits in the outer object beside the store name and transaction id.
		/// Because each layer is serialized before it is wrapped, the inner layers appear as
		/// escaped strings rather than nested objects. Only productId varies between calls, and
		/// tests look for it in the log, for example vip_month in a googlePlay request.
		/// </summary>
		private static string Receipt(string sku)
		{
			string json = JsonConvert.SerializeObject(new { orderId = "order-1", productId = sku, purchaseToken = "token-1" });
			string payload = JsonConvert.SerializeObject(new { json, signature = "signature-1" });
			return JsonConvert.SerializeObject(new { store = "GooglePlay", transactionID = "order-1", payload });
		}

		/// <summary>
		/// Waits for the lobby, then for up to 5 seconds of engine time until the payments
		/// singleton reports that it is initialized. It is also called after Restart, where the
		/// store has to initialize again before buying.
		/// </summary>
		private static void WaitForStore(Game game)
		{
			game.WaitFor<LobbyScreenView>();
			Assert.True(Engine.RunUntil(() => MobilePayments.instance.isInitialized, 5f));
		}

		/// <summary>
		/// Presses a buy control when no purchase has been allowed, then lets half a second pass.
		/// Both checks must hold: the buy button is still listed as a button, and no googlePlay
		/// payment request was made. A flow that keeps the button but still reaches the server
		/// therefore fails.
		/// </summary>
		internal static void AssertDeclinedUnpaid(Game game, string press)
		{
			Engine.Input(press);
			Engine.RunFor(0.5f);
			Assert.Contains("_buyButton [button]", Engine.Input("screen"));
			Assert.Equal(0, game.Count("api/payment/googlePlay"));
		}

		/// <summary>
		/// Starts the game and blocks until both the lobby and the store are ready. It returns the
		/// same game, so a using block can wrap it.
		/// </summary>
		internal static Game InLobby(Game game)
		{
			game.Start();
			WaitForStore(game);
			return game;
		}

		/// <summary>
		/// Each (request, json) pair scripts the server's answer to that request before the game
		/// starts.
		/// </summary>
		internal static Game StartInLobby(params (string request, string json)[] answers)
		{
			return InLobby(Game.Answering(answers));
		}

		/// <summary>
		/// Options with a 30 percent coin sale whose finish time is one hour from now, so its
		/// timers read 59 minutes once a few seconds have passed.
		/// </summary>
		private static Game StartInLobbyWithACoinsSale()
		{
			return StartInLobby(("api/SmartOptions/get", "{\"sales\": { \"coin_sale\": { \"type\": \"\", \"finish_time\": " + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600) + ", \"percent\": 30 } }}"));
		}

		/// <summary>
		/// Prices load asynchronously, so the test waits for $0.99 to appear before checking the
		/// 100-coin pack. The status answer is set to 1700 money before the paid purchase. Once the
		/// verified payment triggers its single get_coin_packs reload, the balance shown becomes
		/// 1700. A googlePlay count of 1 also shows that the earlier unpaid press sent nothing.
		/// </summary>
		[Fact]
		public void BuyCoinsInTheBankIsDeclinedUnpaidAndVerifiedByTheServerWhenPaid()
		{
			using (var game = StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnCoinsButtonPressed");
				game.WaitFor<BankDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_priceText \"$0.99\""), 5f));
				Assert.Contains("_countText \"100\"", Engine.Input("screen"));

				AssertDeclinedUnpaid(game, "press BankPack.OnBuyButtonPressed");

				game.Answer("status", "{\"money\":1700}");
				game.server.paymentsVerified = true;
				Billing.AllowNextPurchase(Receipt("coins_100"));
				Engine.Input("press BankPack.OnBuyButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/payment/get_coin_packs") == 1, 5f));
				Assert.Equal(1, game.Count("api/payment/googlePlay"));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_valueText \"1700\""), 5f));
			}
		}

		/// <summary>
		/// The pack_bonus.rewards push alone opens the gifts dialog, whose text names the 100
		/// coins. Collecting the reward must close the dialog within 5 seconds.
		/// </summary>
		[Fact]
		public void PackBonusRewardsPushedAfterAPurchaseShowTheBankGiftsUntilCollected()
		{
			using (var game = StartInLobby())
			{
				game.server.Push("pack_bonus.rewards", "{\"coins\":100,\"gifts\":[]}");
				game.WaitFor<BankGiftsDialogView>();
				Assert.Contains("You got gifts :coins: 100", Engine.Input("screen"));

				Engine.Input("press BankGiftsDialogView.OnGetRewardPressed");
				Assert.True(Engine.RunUntil(() => !Game.Shows<BankGiftsDialogView>(), 5f));
			}
		}

		/// <summary>
		/// While paymentsVerified is off, the server rejects the receipt. The client retries and
		/// gives up with the cant-purchase dialog after 6 googlePlay posts, leaving exactly one
		/// file under unreleasedPayments.
		/// </summary>
		[Fact]
		public void UnverifiedPaymentIsKeptAndRetriedUntilTheCantPurchaseDialogThenReleasedAfterARestart()
		{
			using (var game = StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnCoinsButtonPressed");
				game.WaitFor<BankPack>();
				Billing.AllowNextPurchase(Receipt("coins_100"));
				Engine.Input("press BankPack.OnBuyButtonPressed");
				game.WaitFor<CantPurchaseDialogView>();
				Assert.Equal(6, game.Count("api/payment/googlePlay"));
				Assert.Single(Directory.GetFiles(Path.Combine(game.dataPath, "unreleasedPayments")));

				// The same dataPath is checked after Restart, so the stored payment file must
				// survive the restart. The 7th post is then accepted, the packs reload once and
				// the directory ends up empty.
				game.server.paymentsVerified = true;
				game.Restart();
				WaitForStore(game);
				Assert.True(Engine.RunUntil(() => game.Count("api/payment/get_coin_packs") == 1, 5f));
				Assert.Equal(7, game.Count("api/payment/googlePlay"));
				Assert.Empty(Directory.GetFiles(Path.Combine(game.dataPath, "unreleasedPayments")));
			}
		}

		/// <summary>
		/// A duplicate answer is treated as final. After the pack reload plus 2 more seconds there
		/// is still only one googlePlay post, no stored file and no cant-purchase dialog.
		/// </summary>
		[Fact]
		public void PaymentTheServerAnswersAsADuplicateIsReleasedWithoutRetries()
		{
			using (var game = StartInLobby(("api/payment/googlePlay", "{\"result\":false,\"duplicate\":true}")))
			{
				Engine.Input("press LobbyScreenView.OnCoinsButtonPressed");
				game.WaitFor<BankPack>();
				Billing.AllowNextPurchase(Receipt("coins_100"));
				Engine.Input("press BankPack.OnBuyButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/payment/get_coin_packs") == 1, 5f));
				Engine.RunFor(2f);
				Assert.Equal(1, game.Count("api/payment/googlePlay"));
				Assert.Empty(Directory.GetFiles(Path.Combine(game.dataPath, "unreleasedPayments")));
				Assert.False(Game.Shows<CantPurchaseDialogView>());
			}
		}

		/// <summary>
		/// The free spin adds one spin and starts its 23-hour timer. Spending that spin calls the
		/// wheel once, and its prize brings the coins panel to 1550 within 15 seconds. Each
		/// buy-for-coins press adds one spin and posts product type 4 with count 1.
		/// </summary>
		[Fact]
		public void SpinTheWheelWithTheFreeSpinAndBuySpinsForCoins()
		{
			using (var game = StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnWheelOfFortuneButtonPressed");
				game.WaitFor<WheelOfFortuneScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_costText \"100\""), 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_freeSpinButton"), 5f));
				Assert.Contains("Text \"50\"", Engine.Input("screen"));

				Engine.Input("press WheelOfFortuneScreenView.OnFreeSpinButtonPressed");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinsPanel\n    _valueText \"1\""), 5f));
				Assert.Contains("_freeSpinTimer\n    _text \"23h.", Engine.Input("screen"));

				Engine.Input("press WheelOfFortuneScreenView.OnSpinPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/wheel/wheelOfFortune") == 1, 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinsPanel\n    _valueText \"0\""), 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_coinsPanel\n    _valueText \"1550\""), 15f));
				// The wheel must come to rest within 45 degrees of 0. For example, z = 350 gives
				// 395 % 360 = 35, which is inside 0..90, while z = 60 gives 105, which is outside.
				Assert.InRange((UnityEngine.Object.FindObjectOfType<WheelOfFortune>().transform.localEulerAngles.z + 45f) % 360f, 0f, 90f);

				Engine.Input("press WheelBuyItem.OnPressed");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinsPanel\n    _valueText \"1\""), 5f));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/payment/buyProductForCoins {\"type\":4,\"count\":1"));
				Engine.Input("press WheelBuyItem.OnPressed");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinButton [button]\n    Text \"Spin wheel\"\n  _freeSpinIcon\n  _spinsPanel\n    _valueText \"2\""), 5f));

				// No prize after a prize flies nothing; a spin the server refuses or fails stops the wheel and gives the spin back.
				var wheel = UnityEngine.Object.FindObjectOfType<WheelOfFortune>();
				// The spin count is 2 when the loop starts. The first answer, gift id 0, uses a
				// spin and leaves 1. The refused answer and the .error answer each give their spin
				// back, so 1 is expected after every pass. Each spin must also stop within 10
				// seconds and fly no prize image.
				foreach (var answer in new[] { ("api/wheel/wheelOfFortune", "{\"wheelGiftId\":0}"), ("api/wheel/wheelOfFortune", "{\"result\":false}"), ("api/wheel/wheelOfFortune.error", "{\"error\":\"busy\"}") })
				{
					game.Answer(answer.Item1, answer.Item2);
					Engine.Input("press WheelOfFortuneScreenView.OnSpinPressed");
					Assert.True(wheel.isSpinning);
					Assert.True(Engine.RunUntil(() => !wheel.isSpinning, 10f), "the wheel still spins after " + answer.Item2);
					Engine.RunFor(1f);
					Assert.DoesNotContain("_imageItemPrefab(Clone)", Engine.Input("screen"));
					Assert.Contains("_spinButton [button]\n    Text \"Spin wheel\"\n  _freeSpinIcon\n  _spinsPanel\n    _valueText \"1\"", Engine.Input("screen"));
				}

				// The money is read before the press so it can be compared afterwards. The third
				// buyProductForCoins request, after two earlier buys that succeeded, fails and
				// must leave the balance unchanged.
				game.Answer("api/payment/buyProductForCoins.error", "{\"error\":\"busy\"}");
				ulong coins = PlayerStats.readOnly.money;
				Engine.Input("press WheelBuyItem.OnPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/payment/buyProductForCoins") == 3, 5f));
				Engine.RunFor(1f);
				Assert.Equal(coins, PlayerStats.readOnly.money);
			}
		}

		/// <summary>
		/// With 40 money and a 100-coin price, the dialog reports a shortfall of 100 - 40 = 60 and
		/// offers the 100-coin pack, and no buy request is sent. Because nice offers are enabled,
		/// the shortfall is also reported once through not_enough_money_trigger. After the declined
		/// pack purchase, a pushed prize of 100 coins raises the panel to 40 + 100 = 140.
		/// </summary>
		[Fact]
		public void WheelSpinsDearerThanTheCoinsShowNotEnoughMoneyWithTheBestPackAndTriggerANiceOffer()
		{
			using (var game = StartInLobby(("status", "{\"money\":40}"), ("api/SmartOptions/get", "{\"nice_offers_enabled\": true}")))
			{
				Engine.Input("press LobbyScreenView.OnWheelOfFortuneButtonPressed");
				game.WaitFor<WheelOfFortuneScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_coinsPanel\n    _valueText \"40\""), 5f));

				Engine.Input("press WheelBuyItem.OnPressed");
				game.WaitFor<NotEnoughMoneyDialogView>();
				Assert.Equal(0, game.Count("api/payment/buyProductForCoins"));
				Assert.True(Engine.RunUntil(() => game.Count("api/offers/not_enough_money_trigger") == 1, 5f));
				string screen = Engine.Input("screen");
				Assert.Contains("_description \"You are short of 60 Coins\"", screen);
				Assert.Contains("_packCoins \"100\"", screen);

				AssertDeclinedUnpaid(game, "press NotEnoughMoneyDialogView.OnBuyPressed");
				game.server.Push("prizes.received", "{\"products\":[{\"type\":1,\"count\":100}]}");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_coinsPanel\n    _valueText \"140\""), 5f));
			}
		}

		/// <summary>
		/// Options that enable super VIP with a pending reward of 300 coins open the daily reward
		/// dialog at start. Taking the reward posts give_rewards once and closes the dialog.
		/// </summary>
		[Fact]
		public void CollectTheSuperVipDailyReward()
		{
			using (var game = StartInLobby(("api/SmartOptions/get", "{\"super_vip_enabled\": true, \"super_vip_config\": { \"reward\": true, \"rewards\": { \"products\": [{ \"id\": 1, \"count\": 300 }] } }}")))
			{
				game.WaitFor<SuperVipDailyRewardDialogView>();
				Assert.Contains("_countText \"300\"", Engine.Input("screen"));

				Engine.Input("press SuperVipDailyRewardDialogView.TakeReward");
				Assert.True(Engine.RunUntil(() => game.Count("api/svip/give_rewards") == 1, 5f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<SuperVipDailyRewardDialogView>(), 5f));
			}
		}

		/// <summary>
		/// The PlayerPrefs key is set before InLobby starts the game, so the startup reads it. The
		/// options offer 200 coins on day 0, which the dialog labels Today. Picking them up posts
		/// free_products_novice and closes the dialog.
		/// </summary>
		[Fact]
		public void PickUpTheFreeNoviceCoins()
		{
			var answered = Game.Answering(("api/SmartOptions/get", "{\"free_novice_products_enabled\": true, \"free_novice_products_config\": { \"need_to_show\": true, \"offer_data\": { \"title_key\": \"free_coins\", \"description_key\": \"\", \"current_day\": 0, \"prizes\": [{ \"view_type\": \"fixed\", \"day\": 0, \"rewards\": [{ \"product_type\": 1, \"quantity\": 200, \"image_url\": \"\", \"additional_image_url\": \"\", \"duration\": -1 }] }] } }}"));
			PlayerPrefs.SetInt(PlayerPrefsKeys.freeNoviceCoinsDialogShownFirstTime, 1);
			using (var game = InLobby(answered))
			{
				game.WaitFor<FreeNoviceCoinsDialogView>();
				string screen = Engine.Input("screen");
				Assert.Contains("FreeNoviceCoinsDlg(Clone)", screen);
				Assert.Contains("quantity \"200\"", screen);
				Assert.Contains("dayCountText \"Today\"", screen);
				Engine.Input("press FreeNoviceCoinsDialogView.OnPickUpButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/offers/free_products_novice") == 1, 5f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<FreeNoviceCoinsDialogView>(), 5f));
			}
		}

		/// <summary>
		/// A waste_coins push of 300 coins opens the special offer with a Buy for 300 button.
		/// Buying posts waste_coins once and closes the dialog.
		/// </summary>
		[Fact]
		public void TakeASpecialOfferPushedByTheServer()
		{
			using (var game = StartInLobby())
			{
				game.server.Push("offers.waste_coins", "{\"coins\":300,\"points\":50,\"coeff\":2}");
				game.WaitFor<SpecialOfferDialogView>();
				Assert.Contains("\"Buy for 300\"", Engine.Input("screen"));

				Engine.Input("press SpecialOfferDialogView.BuyOffer");
				Assert.True(Engine.RunUntil(() => game.Count("api/offers/waste_coins") == 1, 5f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<SpecialOfferDialogView>(), 5f));
			}
		}

		/// <summary>
		/// A pushed goldRush offer shows a $0.99 pack of 500. Clicking buy with no purchase allowed
		/// keeps the dialog open and sends no payment.
		/// </summary>
		[Fact]
		public void NiceOfferPushedByTheServerShowsItsPackAndItsPurchaseIsDeclinedUnpaid()
		{
			using (var game = StartInLobby())
			{
				game.server.Push("nice_offers.added", "{\"offers\":[{\"type\":\"goldRush\",\"finish_time\":2000000000}]}");
				game.WaitFor<NiceOffersDialogView>();
				string screen = Engine.Input("screen");
				Assert.Contains("_priceText \"$0.99\"", screen);
				Assert.Contains("_amountText \"500\"", screen);

				Engine.Input("click NiceOfferItemView/_buyButton");
				Engine.RunFor(0.5f);
				Assert.True(Game.Shows<NiceOffersDialogView>());
				Assert.Equal(0, game.Count("api/payment/googlePlay"));
			}
		}

		/// <summary>
		/// check_reward is answered first, so the ad grants one spin. The ad_points push opens the
		/// wheel point and turns the spin button into For view. Pressing it checks the reward once
		/// more and the button returns to Spin wheel, with no wheel request made. A second push
		/// opens coins_store, and the bank's ads pack then checks the reward again, bringing the
		/// count to checks + 2.
		/// </summary>
		[Fact]
		public void WatchARewardedVideoForAWheelSpinOnceTheServerOpensTheAdPoint()
		{
			using (var game = StartInLobby())
			{
				game.Answer("api/advertisement/check_reward", "{\"result\":{\"product\":4,\"count\":1}}");
				game.server.Push("ad_points.update", "{\"ad_points_available\":[\"wheel_of_fortune\"]}");
				Engine.RunFor(0.5f);
				Engine.Input("press LobbyScreenView.OnWheelOfFortuneButtonPressed");
				game.WaitFor<WheelOfFortuneScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinButton [button]\n    Text \"For view\""), 5f));
				int checks = game.Count("api/advertisement/check_reward");

				Engine.Input("press WheelOfFortuneScreenView.OnSpinPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/advertisement/check_reward") == checks + 1, 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinButton [button]\n    Text \"Spin wheel\""), 5f));
				Assert.Equal(0, game.Count("api/wheel/wheelOfFortune"));

				game.server.Push("ad_points.update", "{\"ad_points_available\":[\"coins_store\"]}");
				Engine.Input("key Escape");
				game.WaitFor<LobbyScreenView>();
				Engine.Input("press LobbyScreenView.OnCoinsButtonPressed");
				game.WaitFor<AdsPack>();
				Engine.Input("press AdsPack.OnAdsButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/advertisement/check_reward") == checks + 2, 5f));
			}
		}

		/// <summary>
		/// The first VipPack press buys vip_week and, once verified, reloads the packs. The second
		/// purchase is started directly on the second VipPack found, and the test waits for a
		/// googlePlay post that mentions vip_month.
		/// </summary>
		[Fact]
		public void BuyVipOnTheVipScreenIsDeclinedUnpaidAndVerifiedWhenPaid()
		{
			using (var game = StartInLobby(("api/SmartOptions/get", "{" + VipJobsTests.SuperVipPacks + "}")))
			{
				Engine.Input("press LobbyScreenView.OnVipButtonPressed");
				game.WaitFor<VipScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_cost \"$0.99\""), 5f));
				Assert.Contains("_title \"VIP \\n30 days\"", Engine.Input("screen"));

				AssertDeclinedUnpaid(game, "press VipPack.OnBuyButtonPressed");

				game.server.paymentsVerified = true;
				Billing.AllowNextPurchase(Receipt("vip_week"));
				Engine.Input("press VipPack.OnBuyButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/payment/get_coin_packs") == 1, 5f));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/payment/googlePlay") && l.Contains("vip_week"));

				Billing.AllowNextPurchase(Receipt("vip_month"));
				UnityEngine.Object.FindObjectsOfType<VipPack>()[1].OnBuyButtonPressed();
				Assert.True(Engine.RunUntil(() => game.Sent("api/payment/googlePlay", "vip_month"), 5f));
			}
		}

		/// <summary>
		/// The options hold two packs. The dialog opens at start titled Novice chest, and pressing
		/// a chest shows Big chest with 3000 coins at $0.99. After the declined press, a verified
		/// purchase posts googlePlay once. The magicbox.purchased push then reloads the packs once
		/// and closes the dialog.
		/// </summary>
		[Fact]
		public void BuyTheMagicBoxShownAtStartIsDeclinedUnpaidAndReloadsThePacksOnceBought()
		{
			using (var game = StartInLobby(("api/SmartOptions/get", "{\"magicBoxPacks\": [{ \"id\": 1, \"name\": \"Magic chest\", \"description\": \"\", \"sku\": \"box_1\", \"type\": \"p_rs\", \"timeout\": 3600, \"value\": 50, \"image\": \"\", \"products\": [{ \"productId\": 1, \"count\": 1000 }], \"set\": [] }, { \"id\": 2, \"name\": \"Big chest\", \"description\": \"\", \"sku\": \"box_2\", \"type\": \"p_rs\", \"timeout\": 3600, \"value\": 50, \"image\": \"\", \"products\": [{ \"productId\": 1, \"count\": 3000 }], \"set\": [] }]}")))
			{
				game.WaitFor<MagicBoxesDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_titleText \"Novice chest\""), 5f));
				Engine.Input("press MagicBoxPack.OnChestPressed");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_buyButtonText \"Buy for $0.99\""), 5f));
				Assert.Contains("_titleText \"Big chest\"", Engine.Input("screen"));
				Assert.Contains("_count \"3000\"", Engine.Input("screen"));

				Engine.Input("press MagicBoxesDialogView.OnBuyButtonPressed");
				Engine.RunFor(0.5f);
				Assert.True(Game.Shows<MagicBoxesDialogView>());
				Assert.Equal(0, game.Count("api/payment/googlePlay"));

				game.server.paymentsVerified = true;
				Billing.AllowNextPurchase(Receipt("box_2"));
				Engine.Input("press MagicBoxesDialogView.OnBuyButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Count("api/payment/googlePlay") == 1, 5f));
				game.server.Push("magicbox.purchased", "{\"id\":2}");
				Assert.True(Engine.RunUntil(() => game.Count("api/SmartOptions/getMagicboxPacks") == 1, 10f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<MagicBoxesDialogView>(), 5f));
			}
		}

		/// <summary>
		/// An x2_clan value of 3600 in a ping answer opens the clan promo with a 59-minute timer,
		/// without the sales-x2 dialog. A league promo pushed while the lobby is showing stays
		/// hidden for a full second. It appears only after a trip to the VIP screen and back, on
		/// top of the lobby.
		/// </summary>
		[Fact]
		public void SalePromosShowTheirDialogsWithTheSaleTimerAndTheLeagueX2PromoWaitsForAScreenChange()
		{
			using (var game = StartInLobby())
			{
				game.server.Push("ping.send", "{\"response\":{\"result\":{\"x2_clan\":3600}}}");
				game.WaitFor<X2ClanDialogView>();
				Assert.Contains("_timer\n        _text \"59m.", Engine.Input("screen"));
				Assert.False(Game.Shows<SalesX2DialogView>());

				game.server.Push("league.regular_promo", "{\"points_type\":\"league\",\"finish_time\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600) + "}");
				Engine.RunFor(1f);
				Assert.False(Game.Shows<SalesX2DialogView>());
				Engine.Input("press LobbyScreenView.OnVipButtonPressed");
				game.WaitFor<VipScreenView>();
				Engine.Input("press VipScreenView.OnBackButtonPressed");
				game.WaitFor<SalesX2DialogView>();
				Assert.True(Game.Shows<LobbyScreenView>());
			}
		}

		/// <summary>
		/// The scene is built directly, instead of through Start, so the socket ping delay can be
		/// set to 0.1 seconds before activation. This makes pings arrive every tenth of a second.
		/// </summary>
		[Fact]
		public void PingTellsTheServerWhichSalesRunAndItsAnswerShowsTheStickersThenTheContestX2Promo()
		{
			using (var game = new Game())
			{
				game.root = SceneBuilder.Build(game.url + "/");
				game.root.GetComponent<BackendConnectionSettings>().socketPingDelay = 0.1f;
				game.root.SetActive(true);
				WaitForStore(game);
				// The first pings carry all four x2 flags as 1.
				Assert.True(Engine.RunUntil(() => game.server.log.Any(l => l.StartsWith("WS in") && l.Contains("\"x2_stickers\":1,\"x2_league\":1,\"x2_clan\":1,\"x2_contest\":1")), 5f));

				// Once a ping answer starts a contest x2 and a stickers sale, the stickers dialog
				// shows first. Escape moves on to the contest dialog with its 59-minute timer.
				// Later pings then carry 0 for the stickers and contest flags.
				game.server.Push("ping.send", "{\"response\":{\"result\":{\"x2_contest\":3600,\"stickers_sale\":{\"finish_time\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600) + ",\"coefficient\":2,\"image_url\":\"\"}}}}");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_title \"Twice as many stickers\""), 5f));
				Engine.Input("key Escape");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_title \"Twice as many contest points\""), 5f));
				Assert.Contains("_text \"59m.", Engine.Input("screen"));
				Assert.True(Engine.RunUntil(() => game.server.log.Any(l => l.StartsWith("WS in") && l.Contains("\"x2_stickers\":0,\"x2_league\":1,\"x2_clan\":1,\"x2_contest\":0")), 5f));
			}
		}

		/// <summary>
		/// The options set league 1 with expire 12 and a league pass of level 2. The dialog names
		/// that level Silver and fills {name} in the description, giving Straight to Silver. Back
		/// in the lobby the league shows Calculating within 20 seconds, and in a room the league
		/// pass button then opens the unavailable dialog.
		/// </summary>
		[Fact]
		public void LeaguePassFromTheLeaguesScreenIsDeclinedUnpaidAndTheRoomShowsItUnavailableOnceTheLeagueEnds()
		{
			using (var game = StartInLobby(("api/SmartOptions/get", "{\"leagueData\": { \"leagueId\": 1, \"status\": 1, \"expire\": 12 }, \"magicBoxPacks\": [{ \"id\": 5, \"name\": \"\", \"description\": \"\", \"sku\": \"league_pass_2\", \"type\": \"p_lp\", \"timeout\": 3600, \"value\": 0, \"image\": \"\", \"products\": [{ \"productId\": 1, \"count\": 500 }], \"set\": [], \"league_pass\": { \"level\": 2, \"description\": \"Straight to {name}\" } }]}")))
			{
				Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
				game.WaitFor<LeaguesScreenView>();
				Engine.Input("press LeagueLeaguepassWidget.OnBuyPressed");
				game.WaitFor<MagicBoxesDialogView>();
				string screen = Engine.Input("screen");
				Assert.Contains("_titleText \"League pass\"", screen);
				Assert.Contains("_leagueName \"Silver\\nleague\"", screen);
				Assert.Contains("\"Straight to Silver\"", screen);
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_buyButtonText \"Buy for $0.99\""), 5f));
				AssertDeclinedUnpaid(game, "press MagicBoxesDialogView.OnBuyButtonPressed");

				Engine.Input("key Escape");
				Engine.Input("press LeaguesScreenView.OnBackPressed");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("\"Calculating\""), 20f));
				RoomJobsTests.Play(game);
				Engine.Input("press RoomScreenView.OnLeaguepassButtonPressed");
				game.WaitFor<LeaguepassUnavailableDialogView>();
				Assert.Contains("_description \"Please wait. Rewards are being sent out and new groups are forming.\"", Engine.Input("screen"));
			}
		}

		/// <summary>
		/// Each row gives the options, the dialog shown at start, a text it must show, the press
		/// that leaves it, and a name the next screen shows. The {end} marker is replaced with a
		/// finish time one hour away, which the coin sale row reads as 59 minutes.
		/// </summary>
		[Theory]
		[InlineData("{\"popups\": [], \"sales\": { \"coin_sale\": { \"type\": \"\", \"finish_time\": {end}, \"percent\": 30 } }}", "SaleDlg(Clone)", "_text \"59m.", "press SaleDialogContent.OnGoToShopPressed", "BankDlg(Clone)")]
		[InlineData("{\"sales\": { \"stickers_sale\": { \"finish_time\": {end}, \"coefficient\": 2, \"image_url\": \"\" } }}", "SalesX2StickersDlg(Clone)", "_title \"Twice as many stickers\"", "press X2StickersDialogView.OnAlbumsBtnPressed", "AlbumScreen")]
		[InlineData("{\"coins_bonus_sale\": { \"promo\": { \"products\": {}, \"close_color\": \"#ffffff\", \"text_color\": \"#ffffff\", \"background\": \"\", \"background_offset\": { \"x\": 0, \"y\": 0 } }, \"bank_bonuses_icons\": \"\", \"discount\": 30, \"coins_amount\": 130, \"price\": 0.99, \"old_price\": 1.49 }, \"products\": { \"coins\": { \"packs\": [{ \"sku\": \"coins_100\", \"count\": 100, \"price\": 0.99, \"value\": 0, \"stickers\": [], \"sale_bonus\": { \"products\": [], \"percent\": 30 } }] }, \"vips\": [] }}", "CoinsBonusSalePromoDlg(Clone)", "_discount \"-30%\"", "press CoinsBonusSalePromoDialogView.OnOpenShopPressed", "BankDlg(Clone)")]
		public void SalePromoInTheOptionsShowsAtStartAndLeadsToItsShop(string options, string dialog, string shows, string press, string opens)
		{
			using (var game = StartInLobby(("api/SmartOptions/get", options.Replace("{end}", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600).ToString()))))
			{
				// The dialog and its text must both be in the same dump. 10 seconds leave room for
				// the startup promos.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains(dialog) && Engine.Input("screen").Contains(shows), 10f));
				Engine.Input(press);
				// Success needs the target screen present and the promo dialog gone.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains(opens) && !Engine.Input("screen").Contains(dialog), 10f));
			}
		}

		/// <summary>
		/// With coin and stickers sales both running, only the sale dialog shows at start, and this
		/// is checked for one more second. After a restart the stickers dialog shows instead, and
		/// the sale dialog does not come back.
		/// </summary>
		[Fact]
		public void OneStartupPromoShowsAtATimeAndTheCoinsSaleNotAgainWithinTwoHours()
		{
			string end = (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600).ToString();
			using (var game = StartInLobby(("api/SmartOptions/get", "{\"popups\": [], \"sales\": { \"coin_sale\": { \"type\": \"\", \"finish_time\": " + end + ", \"percent\": 30 }, \"stickers_sale\": { \"finish_time\": " + end + ", \"coefficient\": 2, \"image_url\": \"\" } }}")))
			{
				Assert.True(Engine.RunUntil(() => Game.Shows<SaleDialogView>(), 10f));
				Engine.RunFor(1f);
				Assert.False(Game.Shows<X2StickersDialogView>());

				game.Restart();
				WaitForStore(game);
				Assert.True(Engine.RunUntil(() => Game.Shows<X2StickersDialogView>(), 10f));
				Assert.False(Game.Shows<SaleDialogView>());
			}
		}

		/// <summary>
		/// With the coins sale running, the room's offers block lists it with a 59-minute timer.
		/// Clicking the item's button opens the sale dialog.
		/// </summary>
		[Fact]
		public void OffersBlockInTheRoomListsTheRunningCoinsSaleAndOpensItsPromo()
		{
			using (var game = StartInLobbyWithACoinsSale())
			{
				RoomJobsTests.Play(game);
				Engine.Input("press RoomScreenView.OnOffersBlockPressed");
				game.WaitFor<OffersBlockDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("SaleOfferItem\n            _timer\n              _text \"59m."), 5f));
				Engine.Input("click SaleOfferItem/button");
				game.WaitFor<SaleDialogView>();
			}
		}

		/// <summary>
		/// Each pack shows count plus freeCoins: 100 + 100 = 200 and 300 + 300 = 600. Both packs
		/// refuse to buy without an allowed payment.
		/// </summary>
		[Fact]
		public void MagicalKissSaleStartedByTheServerShowsItsPackDeclinedUnpaidUntilTheServerFinishesIt()
		{
			using (var game = StartInLobbyWithACoinsSale())
			{
				game.server.Push("magic_kiss_sale.start", "{\"time_disable\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600) + ",\"title\":\"Magical kiss\",\"body_text\":\"\",\"image\":\"\",\"packs\":[{\"sku\":\"coins_100\",\"count\":100,\"packId\":1,\"freeCoins\":100},{\"sku\":\"coins_100\",\"count\":300,\"packId\":2,\"freeCoins\":300}]}");
				game.WaitFor<MagicalKissDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_amountCoins \"200\""), 5f));
				Assert.Contains("_amountCoins \"600\"", Engine.Input("screen"));

				AssertDeclinedUnpaid(game, "press MagicalKissPack.OnBuyButtonPressed");
				UnityEngine.Object.FindObjectsOfType<MagicalKissPack>()[1].OnBuyButtonPressed();
				Engine.RunFor(0.5f);
				Assert.Equal(0, game.Count("api/payment/googlePlay"));
				Engine.Input("key Escape");
				Assert.True(Engine.RunUntil(() => !Game.Shows<MagicalKissDialogView>(), 5f));

				RoomJobsTests.Play(game);
				Engine.Input("press RoomScreenView.OnOffersBlockPressed");
				game.WaitFor<OffersBlockDialogView>();
				// Splitting on SaleOfferItem gives n + 1 parts for n items. So 3 parts means two
				// items, the coins sale and the magical kiss sale, and after the finish push 2
				// parts means one item while the block stays open.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Split("SaleOfferItem\n").Length == 3, 5f));

				game.server.Push("magic_kiss_sale.finish", "{}");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Split("SaleOfferItem\n").Length == 2, 5f));
				Assert.True(Game.Shows<OffersBlockDialogView>());
			}
		}

		/// <summary>
		/// Resetting the payments singleton after start leaves it uninitialized. The coins button
		/// then shows the not-initialized dialog instead of the bank.
		/// </summary>
		[Fact]
		public void CoinsButtonShowsIapsNotInitializedWhileTheStoreIsNotReady()
		{
			using (var game = StartInLobby())
			{
				MobilePayments.instance.Reset();
				Engine.Input("press LobbyScreenView.OnCoinsButtonPressed");
				game.WaitFor<IapsNotInitializedDialogView>();
				Assert.False(Game.Shows<BankDialogView>());
			}
		}
	}
}
