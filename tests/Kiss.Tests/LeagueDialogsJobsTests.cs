using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.UI.Inventory;
using Kiss.UI.Leagues;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class LeagueDialogsJobsTests
	{
		private static void StartToTheLobby(Game game)
		{
			game.Start();
			game.WaitFor<LobbyScreenView>();
		}

		[Fact]
		public void LeaguePromoAtTheStartIsMarkedShownAndOpensTheLeagues()
		{
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"popups\":[\"league\"]}")))
			{
				StartToTheLobby(game);
				game.WaitFor<LeaguePromoDialogView>();
				Assert.True(Engine.RunUntil(() => game.Sent("api/popup/save_shown", "league"), 5f));
				Engine.Input("press LeaguePromoDialogView.OnShowLeaguePressed");
				game.WaitFor<LeaguesScreenView>();
				Assert.True(Engine.RunUntil(() => game.Sent("api/league/getAll"), 5f));
			}
		}

		[Fact]
		public void LeagueStarsPromoAtTheStartIsMarkedShownAndOpensTheLeagues()
		{
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"popups\":[\"league_stars\"],\"league_stars_enabled\":true}"), ("api/league/get_stars_state", "{\"state\":{}}")))
			{
				StartToTheLobby(game);
				game.WaitFor<LeagueStarsPromoDialogView>();
				Assert.True(Engine.RunUntil(() => game.Sent("api/popup/save_shown", "league_stars"), 5f));
				Engine.Input("press LeagueStarsPromoDialogView.OnShowLeaguePressed");
				game.WaitFor<LeaguesScreenView>();
				Assert.True(Engine.RunUntil(() => !Game.Shows<LeagueStarsPromoDialogView>(), 5f));
			}
		}

		[Fact]
		public void StarsHelpOpensFromTheLeagueReward()
		{
			using (var game = new Game())
			{
				StartToTheLobby(game);
				game.server.Push("league.reward", "{\"league_data\":{\"leagueId\":1,\"status\":2,\"rewards\":[{\"prevLeagueId\":1,\"lastPlace\":2,\"prizes\":{\"products\":[{\"product\":1,\"count\":300}]}}]}}");
				Engine.RunFor(0.5f);
				Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
				game.WaitFor<LeagueRewardDialogView>();
				Engine.Input("press LeagueRewardDialogView.OnShowHelpPressed");
				game.WaitFor<StarsHelpDialogView>();
			}
		}

		[Fact]
		public void StarsHelpOpensFromTheNewStarsGroup()
		{
			using (var game = Game.Answering(("api/league/get_stars_group", "{\"group\":[{\"profile\":{\"userId\":42,\"firstName\":\"Local User\"},\"stars\":2,\"points\":30},{\"profile\":{\"userId\":43,\"firstName\":\"Anna\"},\"stars\":1,\"points\":20}]}")))
			{
				StartToTheLobby(game);
				Assert.True(Engine.RunUntil(() => game.Sent("api/league/get_stars_group"), 5f));
				Engine.Input("press LeagueStatPanelWithSuperVip.OnPressed");
				game.WaitFor<LeaguesScreenView>();
				Engine.Input("press LeaguesScreenView.OnBackPressed");
				game.WaitFor<LeagueStarsDialogView>();
				Engine.Input("press LeagueStarsDialogView.OnHelpPressed");
				game.WaitFor<StarsHelpDialogView>();
			}
		}

		[Fact]
		public void PushedKissPointsLimitShowsTheLeagueLimitDialog()
		{
			using (var game = new Game())
			{
				StartToTheLobby(game);
				game.server.Push("user.kissPointsLimit", "{}");
				game.WaitFor<KissesLimitForLeagueDialogView>(5f);
				Assert.Contains("KissesLimitForLeagueDlg(Clone)", Engine.Input("screen"));
			}
		}

		[Fact]
		public void ActionFramesPromoIsShownAtTheFirstStart()
		{
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"popups\":[],\"unique_animation_items_enabled\":true}")))
			{
				StartToTheLobby(game);
				game.WaitFor<PromoActionFramesDialogView>(5f);
			}
		}

		[Fact]
		public void EffectsPromoShowsTheLeagueEffectCardsAtTheFirstStart()
		{
			string leagues = "[{\"leagueId\":1,\"name\":\"Bronze league\",\"min_points\":0,\"prizes\":{}},{\"leagueId\":2,\"name\":\"Silver league\",\"min_points\":10,\"prizes\":{}},"
				+ "{\"leagueId\":15,\"name\":\"Ruby league\",\"prizes\":{}},{\"leagueId\":16,\"name\":\"Emerald league\",\"prizes\":{}},{\"leagueId\":17,\"name\":\"Diamond league\",\"prizes\":{}}]";
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"popups\":[],\"effectsEnabled\":true,\"effects\":{\"template\":\"\",\"room_enter_effect\":[{\"effectId\":1,\"rarity\":1}],\"room_exit_effect\":[{\"effectId\":1,\"rarity\":1}],\"move_to_center_effect\":[{\"effectId\":1,\"rarity\":1}]},\"leagueConfig\":" + leagues + "}")))
			{
				StartToTheLobby(game);
				game.WaitFor<PromoEffectsDialogView>(5f);
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_leagueText \"Diamond league\""), 5f));
				string screen = Engine.Input("screen");
				Assert.Contains("_leagueText \"Ruby league\"", screen);
				Assert.Contains("_effectTypeHeaderText \"Room Exit\"", screen);
				Engine.Input("press PromoEffectView.Preview");
				game.WaitFor<PreviewEffectDialogView>(5f);
			}
		}

		[Fact]
		public void InventoryActionFramePreviewOpensFromTheInventory()
		{
			string options = "{\"unique_animation_items_enabled\":true,"
				+ "\"unique_animation_items\":[{\"name\":\"Action frames\",\"type\":\"frames\",\"actions_images\":\"\",\"items\":[{\"id\":\"21\",\"type\":\"frames\",\"action_id\":1,\"action_cost\":5}]}],"
				+ "\"inventory\":[{\"type\":\"hats\",\"template\":\"\",\"items\":[{\"id\":\"7\",\"type\":\"hats\",\"rarity\":1}]},{\"type\":\"frames\",\"template\":\"\",\"items\":[{\"id\":\"21\",\"type\":\"frames\",\"rarity\":1}]}]}";
			using (var game = Game.Answering(("api/SmartOptions/get", options)))
			{
				StartToTheLobby(game);
				Engine.Input("press LobbyScreenView.OnInventoryButtonPressed");
				game.WaitFor<InventoryScreenView>();
				Engine.RunFor(0.3f);
				Engine.Input("press ActionItemView.ShowPreviewDialog");
				game.WaitFor<PreviewActionFrameDialogView>(5f);
				Assert.Contains("PreviewActionFrameDlg(Clone)", Engine.Input("screen"));
			}
		}

		[Fact]
		public void InventoryEffectPreviewOpensFromItsCategory()
		{
			string options = "{\"effectsEnabled\":true,\"effects\":{\"template\":\"\",\"room_enter_effect\":[{\"effectId\":1,\"effectName\":\"Hearts rain\",\"rarity\":1}]}}";
			using (var game = Game.Answering(("api/SmartOptions/get", options)))
			{
				StartToTheLobby(game);
				Engine.Input("press LobbyScreenView.OnInventoryButtonPressed");
				game.WaitFor<InventoryScreenView>();
				Engine.RunFor(0.3f);
				Assert.Contains("_categoryName \"Room Enter\"", Engine.Input("screen"));
				Engine.Input("press CategoryView.OnPressed");
				Engine.RunFor(0.5f);
				Engine.Input("press EffectView.ShowPreviewDialog");
				game.WaitFor<PreviewEffectDialogView>(5f);
				Assert.Contains("PreviewEffectDlg(Clone)", Engine.Input("screen"));
			}
		}
	}
}
