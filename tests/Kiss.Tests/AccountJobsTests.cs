/*
 * Drives the game end to end through account flows: logging in per social network, failed and
 * retried logins, missing or lost connection, bans, confirming a profile, linking a guest to
 * VKontakte and resolving merge conflicts, logging out, quitting, and the personal data form at
 * the end of the tutorial. Each test builds a Game in a using block, sometimes with endpoint
 * answers given to Game.Answering. It then alternates Engine.Input commands (press, click, type,
 * key, screen) with waits on views. Checks read the returned screen text, the server's request log
 * and PlayerPrefs. PlayerPrefs values that choose the start path are written before Game.Start.
 */
using System;
using System.Linq;
using GameServerStandIn;
using Kiss.Network;
using Kiss.UI;
using Kiss.UI.Authorization;
using Kiss.UI.Dialogs;
using Kiss.UI.Lobby;
using Kiss.UI.PlayerProfileSettings;
using Kiss.UI.Room;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	/// <summary>
	/// The tests share static state such as Engine, PlayerPrefs and
	/// BackendConnectionSettings.instance, so they rely on running one at a time, as the
	/// assembly-level CollectionBehavior attribute sets.
	/// </summary>
	public class AccountJobsTests
	{
		/// <summary>
		/// Writes mobileDeviceLinked before Start and then expects the authorization screen,
		/// whereas LostConnectionShowsTheWaitingScreenUntilTheServerIsBack starts without it and
		/// waits for the lobby. Any retry delays are handed to Game.Start as they are.
		/// </summary>
		private static void StartAtAuthorization(Game game, params int[] connectRetryDelay)
		{
			PlayerPrefs.SetInt(PlayerPrefsKeys.mobileDeviceLinked, 1);
			game.Start(connectRetryDelay);
			game.WaitFor<AuthorizationScreenView>();
		}

		private static void OpenSettings(Game game)
		{
			game.StartInLobby();
			Engine.Input("press ProfilePanel.OnSettingsButtonPressed");
			game.WaitFor<ProfileSettingsScreenView>();
		}

		/// <summary>
		/// The account is still the guest here: after cancelling a merge,
		/// MergeConflictAsksWhichAccountToKeepAndCancellingStaysAGuest finds lastUsedSocnetPrefsKey
		/// still set to MobileDeviceNetwork.
		/// </summary>
		private static void OpenLinkDialogAsGuest(Game game)
		{
			OpenSettings(game);
			Engine.Input("press ProfileSettingsScreenView.OnAuthenticateButtonPressed");
			game.WaitFor<LinkSocnetDialogView>();
		}

		[Theory]
		[InlineData("OnVKButtonPressed", "vk")]
		[InlineData("OnOKButtonPressed", "ok")]
		[InlineData("OnFBButtonPressed", "fb")]
		[InlineData("OnGGButtonPressed", "gg")]
		public void ChoosingASocialNetworkOnTheAuthorizationScreenLogsInToTheLobby(string button, string platformId)
		{
			using (var game = new Game())
			{
				StartAtAuthorization(game);
				Engine.Input("press AuthorizationScreenView." + button);
				game.WaitFor<LobbyScreenView>();

				Assert.Contains("\"Local User\"", Engine.Input("screen"));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP GET api/session?") && l.Contains("&platformId=" + platformId + "&"));
			}
		}

		[Fact]
		public void FailedLoginShowsTheErrorAndChoosingAnotherNetworkLogsIn()
		{
			using (var game = new Game())
			{
				StartAtAuthorization(game, 0);
				// With the failure switch on, the error dialog comes up and no api/session request
				// is logged, so the failure happens before any backend login.
				Engine.Input("EnableSocnetLoginFailTest");
				Engine.Input("press AuthorizationScreenView.OnVKButtonPressed");
				game.WaitFor<SocnetConnectionErrorDialogView>();
				Assert.False(game.Sent("api/session"));

				// Choosing another network returns to the authorization screen. The switch is
				// turned off before OK is pressed, and that login must then reach the lobby with
				// platformId=ok.
				Engine.Input("press SocnetConnectionErrorDialogView.OnChooseOtherPressed");
				game.WaitFor<AuthorizationScreenView>();
				Engine.Input("DisableSocnetLoginFailTest");
				Engine.Input("press AuthorizationScreenView.OnOKButtonPressed");
				game.WaitFor<LobbyScreenView>();
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP GET api/session?") && l.Contains("&platformId=ok&"));
			}
		}

		[Fact]
		public void NoInternetShowsTheDialogAndRetryConnectsOnceItIsBack()
		{
			using (var game = new Game())
			{
				// A remembered MobileDeviceNetwork login skips the authorization screen, so the
				// no-internet check hits the automatic login right after Start.
				PlayerPrefs.SetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey, "MobileDeviceNetwork");
				game.Start(0);
				BackendConnectionSettings.instance.testNoInternet = true;
				game.WaitFor<NoInternetDialogView>();
				Assert.False(game.Sent("api/session"));

				// The flag is cleared before Retry is pressed; the retry is then expected to reach
				// the lobby.
				BackendConnectionSettings.instance.testNoInternet = false;
				Engine.Input("press NoInternetDialogView.OnRetryPressed");
				game.WaitFor<LobbyScreenView>();
			}
		}

		[Fact]
		public void LostConnectionShowsTheWaitingScreenUntilTheServerIsBack()
		{
			using (var game = new Game())
			{
				game.Start(0);
				game.WaitFor<LobbyScreenView>();

				// Both the no-internet flag and a stopped server are used to cut the connection.
				// They are restored in the opposite order, server first, before the lobby is
				// expected again.
				BackendConnectionSettings.instance.testNoInternet = true;
				game.server.Stop();
				game.WaitFor<WaitingConnectionScreenView>();

				game.StartServer();
				BackendConnectionSettings.instance.testNoInternet = false;
				game.WaitFor<LobbyScreenView>();
				Assert.True(game.Sent("api/session"));
			}
		}

		[Fact]
		public void BannedPlayerSeesTheBannedMessageAndExits()
		{
			// Error code 110 on api/session must give the ban message, not the generic backend
			// connection error dialog.
			using (var game = Game.Answering(("api/session.error", "{\"code\":110,\"message\":\"banned\"}")))
			{
				PlayerPrefs.SetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey, "MobileDeviceNetwork");
				game.Start(0);
				game.WaitFor<MessageDialogView>();
				Assert.Contains("\"You have been banned\"", Engine.Input("screen"));
				Assert.False(Game.Shows<BackendConnectionErrorDialogView>());

				// Half a second later there is still exactly one session request, so a ban is not
				// retried. Code 500 in the next test is retried.
				Engine.RunFor(0.5f);
				Assert.Single(game.server.log, l => l.StartsWith("HTTP GET api/session?"));

				// Clicking the message dialog's button must set Engine.quitRequested.
				Engine.Input("click MessageDlg(Clone)/_button");
				Assert.True(Engine.quitRequested);
			}
		}

		[Fact]
		public void FailingSessionIsRetriedTheSetNumberOfTimesAfterTheSetDelayBeforeTheErrorDialog()
		{
			using (var game = Game.Answering(("api/session.error", "{\"code\":500,\"message\":\"down\"}")))
			{
				PlayerPrefs.SetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey, "MobileDeviceNetwork");
				// Start(1) sets a retry delay of 1, and connectRetryCount is set to 2 right after
				// Start. The expected three requests are the first attempt plus two retries, and
				// about 2 s of delay is allowed in the range of 2 to 4 seconds.
				game.Start(1);
				game.root.GetComponent<GameInitializer>().connectRetryCount = 2;
				float start = Time.realtimeSinceStartup;
				game.WaitFor<BackendConnectionErrorDialogView>();

				Assert.Equal(3, game.server.log.Count(l => l.StartsWith("HTTP GET api/session?")));
				Assert.InRange(Time.realtimeSinceStartup - start, 2f, 4f);
			}
		}

		[Fact]
		public void GuestWhoseProfileNeedsConfirmingChoosesGenderAndReachesTheLobby()
		{
			// need_confirm true with sex 0 must stop at the gender dialog before the lobby.
			// Pressing Female must send sex=2.
			using (var game = Game.Answering(("api/me/get", "{\"userId\":42,\"firstName\":\"Local User\",\"sex\":0,\"need_confirm\":true}")))
			{
				game.Start();
				game.WaitFor<SexSelectDialogView>();
				Assert.False(Game.Shows<LobbyScreenView>());

				Engine.Input("press SexSelectDialogView.OnFemaleButtonPressed");
				game.WaitFor<LobbyScreenView>();
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP GET api/me/confirm_sex?&sex=2"));
			}
		}

		[Fact]
		public void GuestLinksVKontakteFromTheSettingsAndPlaysOnAsTheVKontakteUser()
		{
			using (var game = new Game())
			{
				OpenLinkDialogAsGuest(game);
				LinkVKontakteAndPlayOn(game, "LinkSocnetDialogView");
				// After linking, the remembered network becomes VkontakteSocialNetwork, replacing
				// the guest's MobileDeviceNetwork.
				Assert.Equal("VkontakteSocialNetwork", PlayerPrefs.GetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey));
			}
		}

		[Fact]
		public void GuestWhoseFirstVKontakteLoginFailsLinksItOnTheRetry()
		{
			using (var game = new Game())
			{
				OpenLinkDialogAsGuest(game);
				LinkVKontakteAndPlayOn(game, "LinkSocnetDialogView", firstLoginFails: true);
			}
		}

		[Fact]
		public void GuestAtTheEndOfTheTutorialLinksVKontakteOnTheRetryOfAFailedLogin()
		{
			using (var game = Game.Answering(("api/tutorial/get", TutorialAtItsLastStep())))
			{
				OpenPersonalDataAtTheEndOfTheTutorial(game);
				LinkVKontakteAndPlayOn(game, "PersonalDataDialogView", firstLoginFails: true);
			}
		}

		/// <summary>
		/// Shared by the link dialog and the tutorial's personal data dialog, which differ only in
		/// the view name used in the press command. It optionally makes the first VKontakte login
		/// fail, then expects a merge_account request for vk, a second login and the lobby.
		/// </summary>
		private static void LinkVKontakteAndPlayOn(Game game, string dialog, bool firstLoginFails = false)
		{
			bool retrying = false;
			// The flag becomes true when a log message starts with the retry text, and |= keeps it
			// true once it has been seen.
			Application.logMessageReceived += (message, stack, type) => retrying |= message.StartsWith("Failed to login social network, retrying");
			if (firstLoginFails)
				Engine.Input("EnableSocnetLoginFailTest");
			Engine.Input("press " + dialog + ".OnVKBtnPressed");
			// With firstLoginFails false the condition holds at once (false == false), so the wait
			// passes immediately. With true it waits up to 10 s for the retry log line.
			Assert.True(Engine.RunUntil(() => retrying == firstLoginFails, 10f));
			// The switch is turned off in both cases, so the retried attempt, or the only one, can
			// succeed.
			Engine.Input("DisableSocnetLoginFailTest");
			game.WaitSent("api/session/merge_account", "&mPlatformId=vk");
			// Two session requests are expected: one from the first login at start and one after
			// the merge.
			Assert.True(Engine.RunUntil(() => game.Count("api/session") == 2, 30f));
			game.WaitFor<LobbyScreenView>();
			// Only the newest session request must carry platformId=vk.
			Assert.Contains("&platformId=vk&", game.server.log.Last(l => l.StartsWith("HTTP GET api/session?")));
		}

		[Fact]
		public void MergeConflictConfirmedKeepsTheSocialAccount()
		{
			// The first merge_account call is answered with a conflict so that the conflict dialog
			// appears.
			using (var game = Game.Answering(("api/session/merge_account", "{\"result\":\"conflict\"}")))
			{
				OpenLinkDialogAsGuest(game);
				Engine.Input("press LinkSocnetDialogView.OnOKBtnPressed");
				game.WaitFor<MergeConflictDialogView>();

				Engine.Input("press MergeConflictDialogView.ShowMergeConfirmDialog");
				game.WaitFor<MessageConfirmationDialogView>();
				// The answer is changed before Yes is pressed, so the confirming merge_account
				// call gets a null result instead of another conflict.
				game.Answer("api/session/merge_account", "{\"result\":null}");
				Engine.Input("click MessageConfirmationDlg(Clone)/_yesButton");
				Assert.True(Engine.RunUntil(() => game.server.log.Count(l => l.StartsWith("HTTP GET api/session?")) == 2, 30f));
				game.WaitFor<LobbyScreenView>();
				// The confirming call must choose the social account through mSelected=social.
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP GET api/session/merge_account?") && l.Contains("&mPlatformId=ok&mSelected=social"));
				Assert.Contains("&platformId=ok&", game.server.log.Last(l => l.StartsWith("HTTP GET api/session?")));
			}
		}

		[Fact]
		public void MergeConflictAsksWhichAccountToKeepAndCancellingStaysAGuest()
		{
			using (var game = Game.Answering(("api/session/merge_account", "{\"result\":\"conflict\"}")))
			{
				OpenLinkDialogAsGuest(game);
				Engine.Input("press LinkSocnetDialogView.OnOKBtnPressed");
				game.WaitFor<MergeConflictDialogView>();

				// Cancelling must leave the guest's network remembered and keep the settings
				// screen open.
				Engine.Input("press MergeConflictDialogView.CancelMerging");
				Assert.True(Engine.RunUntil(() => !Game.Shows<MergeConflictDialogView>(), 10f));
				Assert.Equal("MobileDeviceNetwork", PlayerPrefs.GetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey));
				Assert.True(Game.Shows<ProfileSettingsScreenView>());
			}
		}

		[Fact]
		public void LogoutFromTheSettingsReturnsToTheAuthorizationScreenToSwitchAccount()
		{
			using (var game = new Game())
			{
				StartAtAuthorization(game);
				Engine.Input("press AuthorizationScreenView.OnVKButtonPressed");
				game.WaitFor<LobbyScreenView>();
				Engine.Input("press ProfilePanel.OnSettingsButtonPressed");
				game.WaitFor<ProfileSettingsScreenView>();

				Engine.Input("press ProfileSettingsScreenView.OnLogoutButtonPressed");
				game.WaitFor<AuthorizationScreenView>();
				Assert.False(Game.Shows<LobbyScreenView>());
				// Logging out clears the remembered network to an empty string, so the next start
				// would not log in automatically.
				Assert.Equal("", PlayerPrefs.GetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey));

				Engine.Input("press AuthorizationScreenView.OnOKButtonPressed");
				game.WaitFor<LobbyScreenView>();
				Assert.Contains("&platformId=ok&", game.server.log.Last(l => l.StartsWith("HTTP GET api/session?")));
			}
		}

		[Fact]
		public void LogoutFromTheRoomReturnsToTheAuthorizationScreen()
		{
			using (var game = new Game())
			{
				StartAtAuthorization(game);
				Engine.Input("press AuthorizationScreenView.OnFBButtonPressed");
				game.WaitFor<LobbyScreenView>();
				// Uses the room tests' Play helper to get from the lobby into a room.
				RoomJobsTests.Play(game);

				Engine.Input("press RoomScreenView.OnLogoutPressed");
				game.WaitFor<AuthorizationScreenView>();
				Assert.False(Game.Shows<RoomScreenView>());
				Assert.Equal("", PlayerPrefs.GetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey));
			}
		}

		[Fact]
		public void BackKeyInTheLobbyAsksToQuitAndQuitEndsTheGame()
		{
			using (var game = new Game())
			{
				game.StartInLobby();

				Engine.Input("key Escape");
				game.WaitFor<QuitDialogView>();
				Engine.Input("press QuitDialogView.OnQuitBtnPressed");
				Assert.True(Engine.quitRequested);
			}
		}

		[Fact]
		public void GuestFillsInNameBirthdayAndPhotoAtTheEndOfTheTutorial()
		{
			using (var game = Game.Answering(("api/tutorial/get", TutorialAtItsLastStep())))
			{
				OpenPersonalDataAtTheEndOfTheTutorial(game);
				// Nothing follows the field name, so an empty name is typed; the field must keep
				// "Local User".
				Engine.Input("type _nameInputField ");
				Assert.Contains("_nameInputField [input \"Local User\"]", Engine.Input("screen"));
				// Twenty-one characters is one over the limit of 20. The name must stay unchanged
				// and the limit message must show.
				Engine.Input("type _nameInputField " + new string('a', 21));
				string screen = Engine.Input("screen");
				Assert.Contains("_nameInputField [input \"Local User\"]", screen);
				Assert.Contains("\"The name can not be longer than 20 characters\"", screen);
				Engine.Input("type _nameInputField Anna");
				Engine.RunFor(0.1f);
				// A valid name alone leaves the start button off; it turns on only after the photo
				// and the birthday are set below.
				Assert.Contains("_startBtn [button, off]", Engine.Input("screen"));

				// The gallery image setting is written before the photo button is pressed, and the
				// test then waits for the success message and an update_photo request.
				game.Setting("KISS_GALLERY_IMAGE", game.Photo("photo.png"));
				Engine.Input("press PersonalDataDialogView.OnUpdatePhotoButtonPressed");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("\"Photo successfully updated\""), 10f));
				Assert.True(game.Sent("api/me/update_photo"));

				game.Setting("KISS_PICKED_DATE", "1990-01-01");
				Engine.Input("press PersonalDataDialogView.OnAgeButtonPressed");
				Engine.RunFor(0.1f);
				Assert.Contains("_startBtn [button]", Engine.Input("screen"));
				Engine.Input("press PersonalDataDialogView.OnPlayButtonPressed");
				Assert.True(Engine.RunUntil(() => !Game.Shows<PersonalDataDialogView>(), 10f));
				// 1990-01-01 becomes birthday=631152000, the Unix seconds at midnight UTC that day
				// (7305 days × 86400).
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP GET api/me/confirm_profile?&name=Anna&birthday=631152000&sex=1"));
				Assert.True(Engine.RunUntil(() => game.Sent("api/room/change"), 10f));
			}
		}

		[Fact]
		public void SettingsOfAMinorRefuseAnAdultAge()
		{
			using (var game = Game.Answering(("api/me/get", "{\"userId\":42,\"firstName\":\"Local User\",\"sex\":1,\"age\":15,\"pushSettings\":[]}")))
			{
				OpenSettings(game);

				// The account is 15, and a date 30 years back is picked. The dialog must show the
				// 4 to 17 range and no api/me/save request may be sent.
				NativePicker.PickNextDate(DateTime.Now.AddYears(-30));
				Engine.Input("press ProfileSettingsScreenView.OnAgeButtonPressed");
				Assert.Contains("\"You can not set an age less than 4 or more than 17 years\"", Engine.Input("screen"));
				Assert.False(game.Sent("api/me/save"));
			}
		}

		private static void OpenPersonalDataAtTheEndOfTheTutorial(Game game)
		{
			game.StartInLobby();
			Engine.Input("press LobbyScreenView.OnPlayButtonPressed");
			game.WaitFor<RoomScreenView>();
			// The tutorial panel's reward text must reach "100", which is the coins_count of
			// TutorialAtItsLastStep. The exit button is clicked only after that, and then the
			// personal data dialog is expected.
			Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<RoomTutorialPanel>().reward.text == "100", 10f));
			Engine.Input("click _tutorial/exitButton");
			game.WaitFor<PersonalDataDialogView>();
		}

		private static string TutorialAtItsLastStep()
		{
			// Builds 12 bot players with ids 101 to 112 from Enumerable.Range(101, 12), all with
			// sex 2, joined into one JSON array.
			string players = string.Join(",", Enumerable.Range(101, 12).Select(id => "{\"userId\":" + id + ",\"firstName\":\"Bot\",\"sex\":2}"));
			return "{\"result\":{\"state\":7,\"coins_count\":100,\"players\":[" + players + "]}}";
		}
	}
}
