/*
 * Checks the promo dialogs that appear at startup, each enabled through the popups list and
 * feature flags in the SmartOptions answer. Every test starts from a fresh data folder, so each
 * run counts as a first start. The tests check that the dialog is shown, that its showing is
 * reported to the server where the game does so, and where the dialog's button leads.
 */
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
		[Fact]
		public void LeaguePromoAtTheStartIsMarkedShownAndOpensTheLeagues()
		{
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"popups\":[\"league\"]}")))
			{
				game.StartInLobby();
				game.WaitFor<LeaguePromoDialogView>();
				// The fragment is a plain substring, so any save_shown request line containing
				// "league" counts.
				Assert.True(Engine.RunUntil(() => game.Sent("api/popup/save_shown", "league"), 5f));
				Engine.Input("press LeaguePromoDialogView.OnShowLeaguePressed");
				game.WaitFor<LeaguesScreenView>();
				// Opening the leagues screen must fetch the league list from the server.
				Assert.True(Engine.RunUntil(() => game.Sent("api/league/getAll"), 5f));
			}
		}

		[Fact]
		public void LeagueStarsPromoAtTheStartIsMarkedShownAndOpensTheLeagues()
		{
			// The stars state is answered with an empty object, so the stars promo can open
			// without real league data.
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"popups\":[\"league_stars\"],\"league_stars_enabled\":true}"), ("api/league/get_stars_state", "{\"state\":{}}")))
			{
				game.StartInLobby();
				game.WaitFor<LeagueStarsPromoDialogView>();
				Assert.True(Engine.RunUntil(() => game.Sent("api/popup/save_shown", "league_stars"), 5f));
				Engine.Input("press LeagueStarsPromoDialogView.OnShowLeaguePressed");
				game.WaitFor<LeaguesScreenView>();
				// Once the leagues screen opens, the stars promo must no longer be active.
				Assert.True(Engine.RunUntil(() => !Game.Shows<LeagueStarsPromoDialogView>(), 5f));
			}
		}

		[Fact]
		public void ActionFramesPromoIsShownAtTheFirstStart()
		{
			// No popup is listed; the action-frames promo appears only because
			// unique_animation_items_enabled is set.
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"popups\":[],\"unique_animation_items_enabled\":true}")))
			{
				game.StartInLobby();
				game.WaitFor<PromoActionFramesDialogView>(5f);
			}
		}

		[Fact]
		public void EffectsPromoShowsTheLeagueEffectCardsAtTheFirstStart()
		{
			// Only the first two leagues have min_points; the Ruby, Emerald and Diamond leagues
			// (ids 15 to 17) have none.
			string leagues = "[{\"leagueId\":1,\"name\":\"Bronze league\",\"min_points\":0,\"prizes\":{}},{\"leagueId\":2,\"name\":\"Silver league\",\"min_points\":10,\"prizes\":{}},"
				+ "{\"leagueId\":15,\"name\":\"Ruby league\",\"prizes\":{}},{\"leagueId\":16,\"name\":\"Emerald league\",\"prizes\":{}},{\"leagueId\":17,\"name\":\"Diamond league\",\"prizes\":{}}]";
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"popups\":[],\"effectsEnabled\":true,\"effects\":{\"template\":\"\",\"room_enter_effect\":[{\"effectId\":1,\"rarity\":1}],\"room_exit_effect\":[{\"effectId\":1,\"rarity\":2}],\"move_to_center_effect\":[{\"effectId\":1,\"rarity\":3}]},\"leagueConfig\":" + leagues + "}")))
			{
				game.StartInLobby();
				game.WaitFor<PromoEffectsDialogView>(5f);
				// The test waits for the Diamond card first, since the cards may fill in after the
				// dialog appears. The other names are then checked in one screen dump taken after
				// that.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_leagueText \"Diamond league\""), 5f));
				string screen = Engine.Input("screen");
				Assert.Contains("_leagueText \"Ruby league\"", screen);
				Assert.Contains("_leagueText \"Emerald league\"", screen);
				Assert.Contains("_effectTypeHeaderText \"Room Exit\"", screen);
				Engine.Input("press PromoEffectView.Preview");
				game.WaitFor<PreviewEffectDialogView>(5f);
			}
		}
	}
}
