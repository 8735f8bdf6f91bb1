using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.UI.Vip;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class VipJobsTests
	{
		/// <summary>
		/// A fragment without its braces. StartInLobbyWithOptions wraps it together with other
		/// fragments into one options object.
		/// </summary>
		private const string SuperVip = "\"super_vip_enabled\": true, \"super_vip_config\": { \"show_trial\": true }";
		/// <summary>
		/// Pack counts are in seconds: 604800 is 7 × 86400, so it shows as "7 days". Likewise
		/// 1209600 shows 14 days, 2592000 shows 30 days and 259200 shows 3 days.
		/// </summary>
		internal const string SuperVipPacks = "\"products\": { \"coins\": { \"packs\": [{ \"sku\": \"coins_100\", \"count\": 100, \"price\": 0.99, \"value\": 0, \"stickers\": [] }] }, \"vips\": [{ \"sku\": \"vip_week\", \"price\": 0.99, \"type\": 1, \"count\": 604800, \"discount\": 0 }, { \"sku\": \"vip_month\", \"price\": 2.99, \"type\": 1, \"count\": 2592000, \"discount\": 0 }], \"super_vips\": [{ \"sku\": \"super_vip_week\", \"price\": 2.99, \"type\": 1, \"count\": 1209600, \"discount\": 0 }, { \"sku\": \"super_vip_month\", \"price\": 5.99, \"type\": 1, \"count\": 2592000, \"discount\": 0 }], \"super_vip_trial\": { \"sku\": \"super_vip_trial\", \"price\": 2.99, \"type\": 1, \"count\": 259200, \"discount\": 0 } }";

		private static Game StartInLobbyWithOptions(string options)
		{
			return ShopJobsTests.StartInLobby(("api/SmartOptions/get", "{" + options + "}"));
		}

		[Fact]
		public void VipPromoShownAtStartMarksItShownAndItsPurchaseIsDeclinedUnpaid()
		{
			using (var game = StartInLobbyWithOptions("\"popups\": [\"vip\"], " + SuperVipPacks))
			{
				game.WaitFor<VipPromoDialogView>();
				// Showing the promo must report it as shown under its popup name.
				Assert.True(Engine.RunUntil(() => game.Sent("api/popup/save_shown", "\"vip\""), 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_title \"VIP \\n7 days\""), 5f));
				Assert.Contains("_title \"VIP \\n30 days\"", Engine.Input("screen"));
				ShopJobsTests.AssertDeclinedUnpaid(game, "press VipPack.OnBuyButtonPressed");
			}
		}

		[Fact]
		public void WithSuperVipThePromoOffersTheSuperVipPackAndTheGuestsPointLeadsToTheSuperVipScreen()
		{
			// Turns show_trial off and adds a success_percent of 40, so the promo opens instead of
			// the trial and shows "40% more".
			using (var game = StartInLobbyWithOptions(SuperVip.Replace("true }", "false, \"success_percent\": 40 }") + ", \"popups\": [\"super_vip\"], " + SuperVipPacks))
			{
				game.WaitFor<VipPromoDialogView>();
				Assert.True(Engine.RunUntil(() => game.Sent("api/popup/save_shown", "\"super_vip\""), 5f));
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_title \"VIP \\n14 days\""), 5f));
				Assert.Contains("win the league by <b>40% more </b>", Engine.Input("screen"));
				ShopJobsTests.AssertDeclinedUnpaid(game, "press VipPack.OnBuyButtonPressed");

				// Escape closes the promo so the lobby buttons can be reached.
				Engine.Input("key Escape");
				Engine.Input("press LobbyScreenView.OnGuestsButtonPressed");
				game.WaitFor<VipSalePointGuestDialogContent>();
				Engine.Input("press VipSalePointGuestDialogContent.OnGetVipPressed");
				game.WaitFor<SuperVipScreenView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_title \"VIP \\n30 days\""), 5f));
			}
		}

		[Fact]
		public void SuperVipTrialShownAtStartIsDeclinedUnpaidAndRefusingItAsksOnceMore()
		{
			// The popups list is empty, and it is show_trial alone that opens the trial dialog.
			using (var game = StartInLobbyWithOptions(SuperVip + ", \"popups\": [], " + SuperVipPacks))
			{
				game.WaitFor<SuperVipTrialDialogView>();
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("3 days free, further $0.99"), 5f));
				ShopJobsTests.AssertDeclinedUnpaid(game, "press SuperVipTrialDialogView.OnBuyButtonPressed");

				Engine.Input("press SuperVipTrialDialogView.OnRefuseOrHidePressed");
				game.WaitFor<MessageConfirmationDialogView>();
				Assert.Contains("Ready to lose free VIP status?", Engine.Input("screen"));
				// Answering no closes both dialogs and sends no payment.
				Engine.Input("click MessageConfirmationDlg(Clone)/_noButton");
				Assert.True(Engine.RunUntil(() => !Game.Shows<SuperVipTrialDialogView>() && !Game.Shows<MessageConfirmationDialogView>(), 5f));
				Assert.Equal(0, game.Count("api/payment/googlePlay"));
			}
		}
	}
}
