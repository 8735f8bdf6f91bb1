using System;
using System.IO;
using System.Linq;
using System.Reflection;
using GameServerStandIn;
using Kiss.IAP;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.UI.Vip;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class VipJobsTests
	{
		private static int Count(Game game, string request)
		{
			return game.server.log.Count(l => l.StartsWith("HTTP") && l.Split(' ')[2].Split('?')[0] == request);
		}

		private const string SuperVip = "\"super_vip_enabled\": true, \"super_vip_config\": { \"show_trial\": true }";
		private const string SuperVipPacks = "\"super_vips\": [{ \"sku\": \"super_vip_week\", \"price\": 2.99, \"type\": 1, \"count\": 604800, \"discount\": 0 }], \"super_vip_trial\": { \"sku\": \"super_vip_trial\", \"price\": 2.99, \"type\": 1, \"count\": 259200, \"discount\": 0 }, \"vips\": [";

		private static Game StartInLobbyWithOptions(string options, bool superVipPacks = false)
		{
			var game = new Game(startServer: false);
			string data = Path.Combine(game.dataPath, "server");
			World.CopyServerData(data);
			string path = Path.Combine(data, "api/SmartOptions/get.json");
			string text = File.ReadAllText(path);
			if (superVipPacks)
			{
				text = text.Replace("\"vips\": [", SuperVipPacks);
			}
			File.WriteAllText(path, text.Insert(text.IndexOf('{') + 1, options + ","));
			game.server = Server.Start(game.url, data);
			foreach (string field in new[] { "_storeController", "_storeExtensionProvider" })
			{
				typeof(MobilePayments).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			}
			game.Start();
			game.WaitFor<LobbyScreenView>();
			Assert.True(Engine.RunUntil(() => MobilePayments.instance.isInitialized, 5f));
			return game;
		}

		private static void AssertDeclinedUnpaid(Game game, string press)
		{
			Engine.Input(press);
			Engine.RunFor(0.5f);
			Assert.Contains("_buyButton [button]", Engine.Input("screen"));
			Assert.Equal(0, Count(game, "api/payment/googlePlay"));
		}

		[Fact]
		public void VipPromoShownAtStartMarksItShownAndItsPurchaseIsDeclinedUnpaid()
		{
			using (var game = StartInLobbyWithOptions("\"popups\": [\"vip\"]"))
			{
				game.WaitFor<VipPromoDialogView>();
				Assert.True(Engine.RunUntil(() => game.server.log.Any(l => l.Contains("api/popup/save_shown") && l.Contains("vip")), 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_cost \"$0.99\""), 5f));
				AssertDeclinedUnpaid(game, "press VipPack.OnBuyButtonPressed");
			}
		}

		[Fact]
		public void VipSalePointGuestOpensTheVipScreenWhosePurchaseIsDeclinedUnpaid()
		{
			using (var game = StartInLobbyWithOptions("\"popups\": []"))
			{
				Engine.Input("press LobbyScreenView.OnGuestsButtonPressed");
				game.WaitFor<VipSalePointGuestDialogContent>();
				Engine.Input("press VipSalePointGuestDialogContent.OnGetVipPressed");
				game.WaitFor<VipScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_cost \"$0.99\""), 5f));
				AssertDeclinedUnpaid(game, "press VipPack.OnBuyButtonPressed");
			}
		}

		[Fact]
		public void SuperVipTrialShownAtStartOffersTheTrialPackAndItsPurchaseIsDeclinedUnpaid()
		{
			using (var game = StartInLobbyWithOptions(SuperVip + ", \"popups\": []", superVipPacks: true))
			{
				game.WaitFor<SuperVipTrialDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("3 days free, further $0.99"), 5f));
				AssertDeclinedUnpaid(game, "press SuperVipTrialDialogView.OnBuyButtonPressed");
			}
		}

		[Fact]
		public void BuySuperVipOnTheSuperVipScreenIsDeclinedUnpaid()
		{
			using (var game = StartInLobbyWithOptions(SuperVip.Replace("true }", "false }"), superVipPacks: true))
			{
				Engine.Input("press LobbyScreenView.OnVipButtonPressed");
				game.WaitFor<SuperVipScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_cost \"$0.99\""), 5f));
				AssertDeclinedUnpaid(game, "press VipPack.OnBuyButtonPressed");
			}
		}
	}
}
