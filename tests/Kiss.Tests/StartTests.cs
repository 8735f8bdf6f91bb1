/*
 * Runs the game against a local server from start to lobby. A new device logs in as a guest and
 * sees the server's data, and a restart resumes the saved network without the authorization
 * screen. A screen shown while its preload is still running ends up as one view with a model. A
 * server that is down shows the connection error dialog until Retry is pressed after the server
 * starts.
 */
using System.Linq;
using Kiss.UI;
using Kiss.UI.Authorization;
using Kiss.UI.Dialogs;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class StartTests
	{
		[Fact]
		public void NewDeviceLogsInAsGuestAndReachesTheLobbyWithTheServersData()
		{
			using (var game = new Game())
			{
				game.StartInLobby();

				// The screen dump is searched for quoted values taken from the server's answers,
				// and it must not contain serversDropdown.
				string screen = Engine.Input("screen");
				Assert.Contains("\"Local User\"", screen);
				Assert.Contains("\"1500\"", screen);
				Assert.DoesNotContain("serversDropdown", screen);
				// Each HTTP log line is split on spaces and its third token is kept, without any
				// query after '?'; pre_login/get must be the first of these paths.
				var requests = game.server.log.Where(l => l.StartsWith("HTTP")).Select(l => l.Split(' ')[2].Split('?')[0]).ToList();
				Assert.Equal("pre_login/get", requests[0]);
				Assert.Contains("api/session", requests);
				Assert.Contains("api/SmartOptions/get", requests);
				Assert.Contains("api/me/get", requests);
				// The session start goes out over the socket, not over HTTP.
				Assert.Contains(game.server.log, l => l.StartsWith("WS out {\"method\":\"session.start\""));
			}
		}

		[Fact]
		public void SecondStartResumesTheLastLoginWithoutTheAuthorizationScreen()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				// The first start saves the guest network, and the restart below depends on it.
				Assert.Equal("MobileDeviceNetwork", PlayerPrefs.GetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey));

				game.Restart();
				game.WaitFor<LobbyScreenView>();
				// FindObjectOfType returns null when no authorization view exists.
				Assert.Null(Object.FindObjectOfType<AuthorizationScreenView>());
			}
		}

		[Fact]
		public void AScreenShownWhileItsPreloadStillLoadsIsLoadedOnceAndShownWithItsModel()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				// ShowScreen is called right after PreloadScreen, while the preload is still
				// loading.
				UIManager.instance.PreloadScreen<Kiss.UI.Support.FeedbackScreen>();
				UIManager.instance.ShowScreen<Kiss.UI.Support.FeedbackScreen>();
				game.WaitFor<Kiss.UI.Support.FeedbackScreenView>();
				// The extra half second gives a duplicate load time to appear before the views are
				// counted.
				Engine.RunFor(0.5f);
				var views = Object.FindObjectsOfType<Kiss.UI.Support.FeedbackScreenView>();
				Assert.Single(views);
				Assert.NotNull(views[0].viewModel);
			}
		}

		[Fact]
		public void StoppedServerShowsTheConnectionErrorAndRetryConnectsOnceItIsBack()
		{
			using (var game = new Game(startServer: false))
			{
				// A saved network is set before the start, as a first start would leave it, so
				// this start goes straight to connecting.
				PlayerPrefs.SetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey, "MobileDeviceNetwork");
				game.Start(0);
				game.WaitFor<BackendConnectionErrorDialogView>();
				Assert.False(Game.Shows<LobbyScreenView>());

				game.StartServer();
				// Retry is pressed only after the server is running again, so this attempt can
				// reach the lobby.
				Engine.Input("press BackendConnectionErrorDialogView.OnRetryPressed");
				game.WaitFor<LobbyScreenView>();
			}
		}
	}
}
