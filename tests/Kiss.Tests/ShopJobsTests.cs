using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using Kiss.IAP;
using Kiss.Network;
using Kiss.UI;
using Kiss.UI.CoinsStore;
using Kiss.UI.Dialogs;
using Kiss.UI.Dialogs.MagicBoxes;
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
		private static string Receipt(string sku)
		{
			string json = JsonConvert.SerializeObject(new { orderId = "order-1", productId = sku, purchaseToken = "token-1" });
			string payload = JsonConvert.SerializeObject(new { json, signature = "signature-1" });
			return JsonConvert.SerializeObject(new { store = "GooglePlay", transactionID = "order-1", payload });
		}

		private static int Count(Game game, string request)
		{
			return game.server.log.Count(l => l.StartsWith("HTTP") && l.Split(' ')[2].Split('?')[0] == request);
		}

		private static void NewProcess()
		{
			foreach (string field in new[] { "_storeController", "_storeExtensionProvider" })
			{
				typeof(MobilePayments).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
		}

		private static void WaitForStore(Game game)
		{
			game.WaitFor<LobbyScreenView>();
			Assert.True(Engine.RunUntil(() => MobilePayments.instance.isInitialized, 5f));
		}

		private static Game StartInLobby()
		{
			var game = new Game();
			NewProcess();
			game.Start();
			WaitForStore(game);
			return game;
		}

		private static Game StartInLobbyWithOwnData(out string data, int money = 1500, string options = null, Action beforeStart = null)
		{
			var game = new Game(startServer: false);
			data = Path.Combine(game.dataPath, "server");
			World.CopyServerData(data);
			Edit(data, "status.json", "1500", money.ToString());
			if (options != null)
			{
				string path = Path.Combine(data, "api/SmartOptions/get.json");
				File.WriteAllText(path, File.ReadAllText(path).Insert(File.ReadAllText(path).IndexOf('{') + 1, options + ","));
			}
			game.server = Server.Start(game.url, data);
			beforeStart?.Invoke();
			NewProcess();
			game.Start();
			WaitForStore(game);
			return game;
		}

		private static void Edit(string data, string file, string from, string to)
		{
			string path = Path.Combine(data, file);
			File.WriteAllText(path, File.ReadAllText(path).Replace(from, to));
		}

		[Fact]
		public void BuyCoinsInTheBankIsDeclinedUnpaidAndVerifiedByTheServerWhenPaid()
		{
			using (var game = StartInLobbyWithOwnData(out string data))
			{
				Engine.Input("press LobbyScreenView.OnCoinsButtonPressed");
				game.WaitFor<BankDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_priceText \"$0.99\""), 5f));
				Assert.Contains("_countText \"100\"", Engine.Input("screen"));

				Engine.Input("press BankPack.OnBuyButtonPressed");
				Engine.RunFor(0.5f);
				Assert.Contains("_buyButton [button]", Engine.Input("screen"));
				Assert.Equal(0, Count(game, "api/payment/googlePlay"));

				Edit(data, "status.json", "1500", "1700");
				game.server.paymentsVerified = true;
				Billing.AllowNextPurchase(Receipt("coins_100"));
				Engine.Input("press BankPack.OnBuyButtonPressed");
				Assert.True(Engine.RunUntil(() => Count(game, "api/payment/get_coin_packs") == 1, 5f));
				Assert.Equal(1, Count(game, "api/payment/googlePlay"));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_valueText \"1700\""), 5f));
			}
		}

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
				Assert.Equal(6, Count(game, "api/payment/googlePlay"));
				Assert.Single(Directory.GetFiles(Path.Combine(game.dataPath, "unreleasedPayments")));

				game.server.paymentsVerified = true;
				NewProcess();
				game.Restart();
				WaitForStore(game);
				Assert.True(Engine.RunUntil(() => Count(game, "api/payment/get_coin_packs") == 1, 5f));
				Assert.Equal(7, Count(game, "api/payment/googlePlay"));
				Assert.Empty(Directory.GetFiles(Path.Combine(game.dataPath, "unreleasedPayments")));
			}
		}

		[Fact]
		public void PaymentTheServerAnswersAsADuplicateIsReleasedWithoutRetries()
		{
			using (var game = StartInLobbyWithOwnData(out string data))
			{
				File.WriteAllText(Path.Combine(data, "api/payment/googlePlay.json"), "{ \"result\": false, \"duplicate\": true }");
				Engine.Input("press LobbyScreenView.OnCoinsButtonPressed");
				game.WaitFor<BankPack>();
				Billing.AllowNextPurchase(Receipt("coins_100"));
				Engine.Input("press BankPack.OnBuyButtonPressed");
				Assert.True(Engine.RunUntil(() => Count(game, "api/payment/get_coin_packs") == 1, 5f));
				Engine.RunFor(2f);
				Assert.Equal(1, Count(game, "api/payment/googlePlay"));
				Assert.Empty(Directory.GetFiles(Path.Combine(game.dataPath, "unreleasedPayments")));
				Assert.False(Game.Shows<CantPurchaseDialogView>());
			}
		}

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
				Assert.True(Engine.RunUntil(() => Count(game, "api/wheel/wheelOfFortune") == 1, 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinsPanel\n    _valueText \"0\""), 5f));

				Engine.Input("press WheelBuyItem.OnPressed");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinsPanel\n    _valueText \"1\""), 5f));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/payment/buyProductForCoins {\"type\":4,\"count\":1"));
			}
		}

		[Fact]
		public void WheelSpinsDearerThanTheCoinsShowNotEnoughMoneyWithTheBestPackAndTriggerANiceOffer()
		{
			using (var game = StartInLobbyWithOwnData(out string data, 40, "\"nice_offers_enabled\": true"))
			{
				Engine.Input("press LobbyScreenView.OnWheelOfFortuneButtonPressed");
				game.WaitFor<WheelOfFortuneScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_coinsPanel\n    _valueText \"40\""), 5f));

				Engine.Input("press WheelBuyItem.OnPressed");
				game.WaitFor<NotEnoughMoneyDialogView>();
				Assert.Equal(0, Count(game, "api/payment/buyProductForCoins"));
				Assert.True(Engine.RunUntil(() => Count(game, "api/offers/not_enough_money_trigger") == 1, 5f));
				string screen = Engine.Input("screen");
				Assert.Contains("_description \"You are short of 60 Coins\"", screen);
				Assert.Contains("_packCoins \"100\"", screen);

				Engine.Input("press NotEnoughMoneyDialogView.OnBuyPressed");
				Engine.RunFor(0.5f);
				Assert.Contains("_buyButton [button]", Engine.Input("screen"));
				Assert.Equal(0, Count(game, "api/payment/googlePlay"));
			}
		}

		[Fact]
		public void CollectTheSuperVipDailyReward()
		{
			using (var game = StartInLobbyWithOwnData(out string data, options: "\"super_vip_enabled\": true, \"super_vip_config\": { \"reward\": true, \"rewards\": { \"products\": [{ \"id\": 1, \"count\": 300 }] } }"))
			{
				game.WaitFor<SuperVipDailyRewardDialogView>();
				Assert.Contains("_countText \"300\"", Engine.Input("screen"));

				Engine.Input("press SuperVipDailyRewardDialogView.TakeReward");
				Assert.True(Engine.RunUntil(() => Count(game, "api/svip/give_rewards") == 1, 5f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<SuperVipDailyRewardDialogView>(), 5f));
			}
		}

		[Fact]
		public void PickUpTheFreeNoviceCoins()
		{
			using (var game = StartInLobbyWithOwnData(out string data, options: "\"free_novice_products_enabled\": true, \"free_novice_products_config\": { \"need_to_show\": true, \"offer_data\": { \"title_key\": \"free_coins\", \"description_key\": \"\", \"current_day\": 0, \"prizes\": [{ \"view_type\": \"fixed\", \"day\": 0, \"rewards\": [{ \"product_type\": 1, \"quantity\": 200, \"image_url\": \"\", \"additional_image_url\": \"\", \"duration\": -1 }] }] } }",
				beforeStart: () => PlayerPrefs.SetInt(PlayerPrefsKeys.freeNoviceCoinsDialogShownFirstTime, 1)))
			{
				game.WaitFor<FreeNoviceCoinsDialogView>();
				string screen = Engine.Input("screen");
				Assert.Contains("FreeNoviceCoinsDlg(Clone)", screen);
				Assert.Contains("quantity \"200\"", screen);
				Assert.Contains("dayCountText \"Today\"", screen);
				Engine.Input("press FreeNoviceCoinsDialogView.OnPickUpButtonPressed");
				Assert.True(Engine.RunUntil(() => Count(game, "api/offers/free_products_novice") == 1, 5f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<FreeNoviceCoinsDialogView>(), 5f));
			}
		}

		[Fact]
		public void TakeASpecialOfferPushedByTheServer()
		{
			using (var game = StartInLobby())
			{
				game.server.Push("offers.waste_coins", "{\"coins\":300,\"points\":50,\"coeff\":2}");
				game.WaitFor<SpecialOfferDialogView>();
				Assert.Contains("\"Buy for 300\"", Engine.Input("screen"));

				Engine.Input("press SpecialOfferDialogView.BuyOffer");
				Assert.True(Engine.RunUntil(() => Count(game, "api/offers/waste_coins") == 1, 5f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<SpecialOfferDialogView>(), 5f));
			}
		}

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
				Assert.Equal(0, Count(game, "api/payment/googlePlay"));
			}
		}

		[Fact]
		public void WatchARewardedVideoForAWheelSpinOnceTheServerOpensTheAdPoint()
		{
			using (var game = StartInLobbyWithOwnData(out string data))
			{
				Directory.CreateDirectory(Path.Combine(data, "api/advertisement"));
				File.WriteAllText(Path.Combine(data, "api/advertisement/check_reward.json"), "{ \"result\": { \"product\": 4, \"count\": 1 } }");
				game.server.Push("ad_points.update", "{\"ad_points_available\":[\"wheel_of_fortune\"]}");
				Engine.RunFor(0.5f);
				Engine.Input("press LobbyScreenView.OnWheelOfFortuneButtonPressed");
				game.WaitFor<WheelOfFortuneScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinButton [button]\n    Text \"For view\""), 5f));
				int checks = Count(game, "api/advertisement/check_reward");

				Engine.Input("press WheelOfFortuneScreenView.OnSpinPressed");
				Assert.True(Engine.RunUntil(() => Count(game, "api/advertisement/check_reward") == checks + 1, 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_spinButton [button]\n    Text \"Spin wheel\""), 5f));
				Assert.Equal(0, Count(game, "api/wheel/wheelOfFortune"));
			}
		}

		[Fact]
		public void BuyVipOnTheVipScreenIsDeclinedUnpaidAndVerifiedWhenPaid()
		{
			using (var game = StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnVipButtonPressed");
				game.WaitFor<VipScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_cost \"$0.99\""), 5f));

				Engine.Input("press VipPack.OnBuyButtonPressed");
				Engine.RunFor(0.5f);
				Assert.Contains("_buyButton [button]", Engine.Input("screen"));
				Assert.Equal(0, Count(game, "api/payment/googlePlay"));

				game.server.paymentsVerified = true;
				Billing.AllowNextPurchase(Receipt("vip_week"));
				Engine.Input("press VipPack.OnBuyButtonPressed");
				Assert.True(Engine.RunUntil(() => Count(game, "api/payment/get_coin_packs") == 1, 5f));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/payment/googlePlay") && l.Contains("vip_week"));
			}
		}

		[Fact]
		public void BuyTheMagicBoxShownAtStartIsDeclinedUnpaidAndReloadsThePacksOnceBought()
		{
			using (var game = StartInLobbyWithOwnData(out string data, options: "\"magicBoxPacks\": [{ \"id\": 1, \"name\": \"Magic chest\", \"description\": \"\", \"sku\": \"box_1\", \"type\": \"p_rs\", \"timeout\": 3600, \"value\": 50, \"image\": \"\", \"products\": [{ \"productId\": 1, \"count\": 1000 }], \"set\": [] }]"))
			{
				game.WaitFor<MagicBoxesDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_buyButtonText \"Buy for $0.99\""), 5f));
				Assert.Contains("_count \"1000\"", Engine.Input("screen"));

				Engine.Input("press MagicBoxesDialogView.OnBuyButtonPressed");
				Engine.RunFor(0.5f);
				Assert.True(Game.Shows<MagicBoxesDialogView>());
				Assert.Equal(0, Count(game, "api/payment/googlePlay"));

				game.server.paymentsVerified = true;
				Billing.AllowNextPurchase(Receipt("box_1"));
				Engine.Input("press MagicBoxesDialogView.OnBuyButtonPressed");
				Assert.True(Engine.RunUntil(() => Count(game, "api/payment/googlePlay") == 1, 5f));
				game.server.Push("magicbox.purchased", "{\"id\":1}");
				Assert.True(Engine.RunUntil(() => Count(game, "api/SmartOptions/getMagicboxPacks") == 1, 10f));
				Assert.True(Engine.RunUntil(() => !Game.Shows<MagicBoxesDialogView>(), 5f));
			}
		}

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

		[Fact]
		public void MagicalKissSaleStartedByTheServerShowsItsPackAndItsPurchaseIsDeclinedUnpaid()
		{
			using (var game = StartInLobby())
			{
				game.server.Push("magic_kiss_sale.start", "{\"time_disable\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600) + ",\"title\":\"Magical kiss\",\"body_text\":\"\",\"image\":\"\",\"packs\":[{\"sku\":\"coins_100\",\"count\":100,\"packId\":1,\"freeCoins\":100}]}");
				game.WaitFor<MagicalKissDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_amountCoins \"200\""), 5f));

				Engine.Input("press MagicalKissPack.OnBuyButtonPressed");
				Engine.RunFor(0.5f);
				Assert.Contains("_buyButton [button]", Engine.Input("screen"));
				Assert.Equal(0, Count(game, "api/payment/googlePlay"));
			}
		}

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
