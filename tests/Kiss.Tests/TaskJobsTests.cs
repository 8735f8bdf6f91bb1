/*
 * Covers task flows and several pushed messages and dialogs: daily and user tasks with rewards and
 * skips, rating and review after a refused kiss, legal and rules pages, queued message and mentor
 * notifications, push token registration and requests, server popups, VIP widgets, deep links, the
 * server picker, and unit checks of task progress rules. Most tests start the game, push socket
 * events, wait for text with Shown or for requests with WaitSent, and capture log messages to see
 * opened URLs or exceptions. The last two tests build task objects straight from JSON read by
 * Parse, without a running game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameServerStandIn;
using Kiss.UI;
using Kiss.UI.Dialogs;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class TaskJobsTests
	{
		/// <summary>
		/// Waits up to 10 s for the text and names it in the failure message.
		/// </summary>
		private static void Shown(string text)
		{
			Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains(text), 10f), text + " was not shown");
		}

		/// <summary>
		/// One daily quest module: task 1 with 1 of 2 stages done, a 30-coin prize, a 100-coin
		/// super prize and a shop target string, which the club test replaces.
		/// </summary>
		private const string _dailyQuests = "{\"modules\":[{\"type\":\"daily_quests\",\"enabled\":true,\"parameters\":{\"finish_time\":4102444800,\"available_daily_tasks\":1,"
			+ "\"super_prize\":{\"products\":[{\"id\":\"Coins\",\"count\":100}]},\"tasks_data\":[{\"id\":1,\"enabled\":true,\"total_stages\":2,\"completed_stages\":1,"
			+ "\"title\":\"Kiss twice\",\"description\":\"Kiss 2 players\",\"target_ui\":\"shop.gift.self.popular\",\"options\":{\"gifts_id\":[7]},\"prize\":{\"products\":[{\"id\":\"Coins\",\"count\":30}]}}]}}]}";

		[Fact]
		public void DailyTaskIsCompletedItsRewardAndTheSuperPrizeCollected()
		{
			using (var game = Game.Answering(("api/SmartOptions/get", _dailyQuests)))
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnTaskButtonPressed");
				Shown("_progressText \"1/2\"");
				Engine.Input("click NoviceTasks");
				// The novice tab must replace the daily panel before the novice skip is pressed.
				Assert.True(Engine.RunUntil(() => !Engine.Input("screen").Contains("_dailyTaskPanel"), 5f));
				Engine.Input("press NoviceTaskWidget.OnSkipButtonPressed");
				Engine.Input("click _yesButton");
				game.WaitSent("api/tasks/skip_task", "{\"taskId\":1}");
				Engine.Input("press NoviceTaskPanel.OnSwitchToDailyPressed");
				Shown("_progressText \"1/2\"");
				Engine.Input("press DailyTasksListDialogView.Hide");

				// Completing the second stage brings the daily list back with a reward to take.
				game.server.Push("dailytasks.progress", "{\"id\":1,\"completed_stages\":2}");
				Assert.True(Engine.RunUntil(() => Game.Shows<DailyTasksListDialogView>(), 10f));
				Engine.Input("press DailyTaskWidget.OnTakeRewardClick");
				game.WaitSent("api/dailytasks/accept_reward", "{\"id\":1");
				// 1500 starting coins plus the 30-coin prize gives 1530.
				Shown("_valueText \"1530\"");

				// The switch marks task 1 as collected, so progress reads 1/1 and the super reward
				// becomes takeable.
				game.server.Push("dailytasks.switch", "{\"config_short\":{\"finish_time\":4102444800,\"available_daily_tasks\":1,"
					+ "\"tasks_data\":[{\"id\":1,\"enabled\":true,\"reward_collected\":true,\"total_stages\":2,\"completed_stages\":2}]}}");
				Shown("_progressText \"1/1\"");
				Engine.Input("press DailyTaskPanel.OnTakeSuperRewardPressed");
				game.WaitSent("api/dailytasks/accept_super_reward");
				// The 100-coin super prize raises 1530 to 1630.
				Shown("_valueText \"1630\"");

				Engine.Input("click DailyTaskWidget1/_infoBtn");
				Engine.Input("press DailyTaskInfoPanel.OnGoToShopButtonPressed");
				// The shop target needs a room first, so the button starts a room search and the
				// gift shop opens only after room.changed.
				game.WaitSent("api/room/search");
				game.server.Push("room.changed", "{\"roomId\":1}");
				game.WaitFor<Kiss.UI.Shop.GiftsAndCollectionsShopView>();
			}
		}

		[Fact]
		public void DailyTaskForTheClubOpensTheClubSearchForAPlayerWithoutAClub()
		{
			// Swapping the target to clan sends a player without a club to the club search instead
			// of the shop.
			using (var game = Game.Answering(("api/SmartOptions/get", _dailyQuests.Replace("shop.gift.self.popular", "clan"))))
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnTaskButtonPressed");
				Shown("_progressText \"1/2\"");
				Engine.Input("click DailyTaskWidget1/_infoBtn");
				Engine.Input("press DailyTaskInfoPanel.OnGoToShopButtonPressed");
				game.WaitFor<Kiss.UI.Clans.ClanSearchScreenView>();
			}
		}

		[Fact]
		public void UserTaskIsFinishedRewardedAndTheNextSkippedWithItsGiftsShown()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				// A finished progress event for task 1 opens the finished dialog with its title.
				game.server.Push("tasks.progress", "{\"taskId\":1,\"isFinished\":true,\"subtasks\":[{\"paramId\":\"kiss\",\"count\":3,\"total\":3}]}");
				Shown("_taskTitleText \"«Kiss 3 players»\"");

				Engine.Input("press TaskFinishedDialogView.OnTakeRewardButtonPressed");
				game.WaitSent("api/tasks/finish", "taskId=1");
				// Two seconds let the finished dialog close before the task list is opened.
				Engine.RunFor(2f);
				Engine.Input("press LobbyScreenView.OnTaskButtonPressed");
				Shown("_titleText \"Send 2 gifts\"");
				Engine.Input("press SubtaskWidget.OnHelpButtonPressed");
				Shown("GiftItemsRow(Clone)");

				Engine.Input("press UserTaskWidget.OnCloseButtonPressed");
				Engine.Input("click _yesButton");
				game.WaitSent("api/tasks/skip_task", "{\"taskId\":2}");
				Assert.True(Engine.RunUntil(() => !Engine.Input("screen").Contains("Send 2 gifts"), 5f));
			}
		}

		[Theory]
		[InlineData("{}", "UserTaskWidget", "_userTaskWidgetPrefab(Clone)/_takeButton")]
		[InlineData(_dailyQuests, "NoviceTaskWidget", "NoviceTaskWidget(Clone)/_rewardBtn")]
		public void TaskRewardTakenInTheListLeavesTheRewardOfTheNextFinishedTaskTakeable(string options, string widget, string button)
		{
			// Builds a finished, cancelable task with a 50-coin prize; task 1 comes in the second
			// SmartOptions answer and task 2 in the reply to tasks/finish.
			string Finished(int id) => "{\"taskId\":" + id + ",\"title\":\"Task " + id + "\",\"isFinished\":true,\"isCanCancel\":true,"
				+ "\"subtasks\":[{\"paramId\":\"kiss\",\"count\":3,\"total\":3}],\"prizes\":[{\"type\":\"Coins\",\"count\":50}]}";
			using (var game = Game.Answering(("api/SmartOptions/get", options), ("api/SmartOptions/get", "{\"userTasks\":[" + Finished(1) + "]}"),
				("api/tasks/finish", "{\"newTasks\":[" + Finished(2) + "]}")))
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnTaskButtonPressed");
				Engine.Input("click NoviceTasks");
				Shown("\"Task 1\"");
				Engine.Input("press " + widget + ".OnTakeRewardButtonPressed");
				game.WaitSent("api/tasks/finish", "taskId=1");
				Shown("\"Task 2\"");
				// The click must report success, so the next task's take button still takes input
				// after the first reward.
				Assert.StartsWith("clicked", Engine.Input("click " + button));
				Engine.Input("press " + widget + ".OnTakeRewardButtonPressed");
				game.WaitSent("api/tasks/finish", "taskId=2");
			}
		}

		[Fact]
		public void RefusedKissBringsTheRatingDialogAndALowRatingSendsAReview()
		{
			using (var game = new Game())
			{
				RoomJobsTests.EnterRoom(game);
				// Here 42 spins to 7, and the answer below from 7 is a refusal with value 2.
				game.server.Push("room.started", "{\"roomId\":1,\"roundId\":\"r1\",\"fromUserId\":42,\"userIds\":[7,42]}");
				game.server.Push("room.spinned", "{\"roomId\":1,\"roundId\":\"r1\",\"fromUserId\":42,\"toUserId\":7}");
				string exception = null;
				// Keeps the last log message containing Exception, so the test can assert none was
				// logged while the refusal is handled.
				Application.logMessageReceived += (message, stack, type) => exception = message.Contains("Exception") ? message : exception;
				game.server.Push("room.answered", "{\"roomId\":1,\"roundId\":\"r1\",\"answer\":2,\"fromUserId\":42,\"toUserId\":7,\"senderId\":7,\"receiverId\":42}");
				game.WaitFor<RateUsDialogView>(10f);
				Assert.Null(exception);

				// A rating of 3 leads to the review form, and its value goes into the feedback
				// request.
				Engine.Input("press RateUsDialogView.OnRatePressed 3");
				Engine.Input("press RateUsDialogView.OnGiveReviewPressed");
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<SendReviewDialogView>()?.model.isVisible == true, 5f));
				Engine.Input("type _inputField Too few players");
				Engine.Input("press SendReviewDialogView.OnSendPressed");
				game.WaitSent("api/support/sendFeedback", "{\"rating\":3,\"message\":\"Too few players\"");
				game.WaitFor<ThanksForReviewDialogView>();
			}
		}

		[Fact]
		public void TermsPolicyAndRulesPagesOpenFromTheirButtons()
		{
			using (var game = new Game())
			{
				var opened = new List<string>();
				Application.logMessageReceived += (message, stack, type) => opened.Add(message);
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnVipButtonPressed");
				game.WaitFor<Kiss.UI.Vip.VipScreenView>();
				Engine.Input("press VipScreenView.OnTermsButtonPressed");
				Engine.Input("press VipScreenView.OnPolicyButtonPressed");
				// Each button logs an OpenURL for its page in the en locale.
				Assert.Contains("OpenURL http://legal-pages.example/agreement/en", opened);
				Assert.Contains("OpenURL http://legal-pages.example/privacy/en", opened);

				Engine.Input("press VipScreenView.OnBackButtonPressed");
				game.WaitFor<LobbyScreenView>();
				Engine.Input("press LobbyScreenView.OnTaskButtonPressed");
				game.WaitFor<TasksListDialogView>();
				Engine.Input("press UserTaskWidget.OnLeagueRulesButtonPressed");
				// The rules open in the web view with the local user id 42 in the query.
				Assert.Contains("UniWebView: load http://127.0.0.1:5080/leagues/rules?user=42", opened);
				Assert.True(Game.Shows<WebPage>());
			}
		}

		[Fact]
		public void PushedMessageAndMentorNotificationsShowInTurnAndOpenTheChat()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				game.server.Push("messenger.receive_message", "{\"message\":{\"message\":{\"text\":\"Hi there\",\"time\":1},\"sender\":{\"userId\":7,\"firstName\":\"Mary\",\"sex\":2}}}");
				game.server.Push("mentors.online_mentor", "{\"mentor\":{\"userId\":8,\"firstName\":\"Mentor Ann\",\"sex\":2}}");
				Shown("\"Hi there\"");
				// The mentor notification waits while the message notification is shown and
				// appears only after it is closed.
				Assert.DoesNotContain("Mentor Ann", Engine.Input("screen"));
				Engine.Input("click _messageNotificationView/_closeButton");
				Shown("_infoText \"Mentor Ann log in\"");
				Engine.Input("click _writeButton");
				game.WaitFor<Kiss.UI.UserDialogs.PersonalDialogScreenView>();
				Shown("_name \"Mentor Ann\"");
			}
		}

		[Fact]
		public void PushTokenFromTheDeviceIsSentOnceConnected()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				// The token is sent once the game is connected, without any user action.
				game.WaitSent("api/user/notificationToken", "token=standin-push-token");
			}
		}

		[Fact]
		public void ServerPopupShowsItsTextsAndActsAndTheKissLimitDialogFollowsTheNextScreen()
		{
			using (var game = new Game())
			{
				var opened = new List<string>();
				Application.logMessageReceived += (message, stack, type) => opened.Add(message);
				game.StartInLobby();
				game.server.Push("popup.simple-show", "{\"header_text\":\"New version\",\"body_text\":\"Update the game\",\"button_text\":\"Update\","
					+ "\"header_image_template\":\"\",\"body_image_template\":\"\",\"type\":2,\"action\":1}");
				Shown("descriptionText \"Update the game\"");
				string screen = Engine.Input("screen");
				Assert.Contains("titleText \"New version\"", screen);
				// The popup has no exit button, so its action is the only way out.
				Assert.DoesNotContain("exitBtn", screen);
				Engine.Input("click actionBtn");
				Assert.Contains(opened, l => l.StartsWith("OpenURL https://play.google.com/store/apps/details?id="));

				game.server.Push("user.kissPointsLimit", "{}");
				Engine.RunFor(1f);
				// The kiss limit dialog is held back while the lobby stays, and opens after the
				// next screen change.
				Assert.False(Game.Shows<KissesLimitForLeagueDialogView>());
				Engine.Input("press ProfilePanel.OnSettingsButtonPressed");
				game.WaitFor<Kiss.UI.PlayerProfileSettings.ProfileSettingsScreenView>();
				Engine.Input("press ProfileSettingsScreenView.OnBackButtonPressed");
				game.WaitFor<KissesLimitForLeagueDialogView>();
			}
		}

		[Theory]
		[InlineData(0, "PushNotificationsDlg(Clone)", "press PushNotificationsDialogView.OnYesPressed")]
		[InlineData(1, "\"Enable notifications?\"", "click MessageDlg(Clone)/_button")]
		public void AskingForPushesShowsTheRequestOnceThenThePetitionAndRegistersThePushAgainUntilTheCooldown(int requestShown, string shown, string answer)
		{
			using (var game = new Game())
			{
				// The preset flag picks the branch: 0 shows the request dialog, 1 the
				// message-style petition.
				PlayerPrefs.SetInt(Kiss.PlayerPrefsKeys.pushRequestPopupShown, requestShown);
				game.StartInLobby();
				game.WaitSent("api/user/notificationToken");
				Engine.Input("press PushNotifications.CheckIosDialogs");
				Shown(shown);
				Engine.Input(answer);
				// The answer leads to a second token registration, two in total, and the dialog
				// closes.
				Assert.True(Engine.RunUntil(() => game.Count("api/user/notificationToken") == 2 && !Engine.Input("screen").Contains(shown), 5f));

				Engine.Input("press PushNotifications.CheckIosDialogs");
				Engine.RunFor(1f);
				// A second check right after shows nothing, since the cooldown is now running.
				Assert.DoesNotContain(shown, Engine.Input("screen"));
			}
		}

		[Fact]
		public void GameOpenedFromAPushReportsTheVisitOfItsType()
		{
			using (var game = new Game())
			{
				var logged = new List<string>();
				Application.logMessageReceived += (message, stack, type) => logged.Add(message);
				// Sets the notification the app was opened from before start, so startup logs its
				// type, extra value and offline flag.
				UTNotifications.Manager.openedFrom = new UTNotifications.ReceivedNotification(new Dictionary<string, string> { { "type", "league_prize" }, { "extra", "7" }, { "is_offline", "true" } });
				game.StartInLobby();
				Assert.Contains("[Notifications] Clicked league_prize (7) offline", logged);
			}
		}

		[Fact]
		public void PushedSuperVipWidgetMarksTheLeagueWidgetsAndLeadsToTheVipPromo()
		{
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"super_vip_enabled\":true,\"super_vip_config\":{\"show_trial\":false}}")))
			{
				game.StartInLobby();
				Assert.DoesNotContain("_sVipImage", Engine.Input("screen"));
				game.server.Push("widget.change", "{\"widgetType\":\"supervip\"}");
				Shown("_sVipImage");
				Assert.Contains("superVipIcon", Engine.Input("screen"));
				Engine.Input("press LeagueLobbyWidget.OnPress");
				game.WaitFor<VipPromoDialogView>();
			}
		}

		[Fact]
		public void PushedVipKissLimitShowsItsMessageInTheRoom()
		{
			using (var game = new Game())
			{
				RoomJobsTests.EnterRoom(game);
				game.server.Push("user.premiumKissLimit", "{}");
				Shown("\"Limit the bonus of kisses for VIP\"");
			}
		}

		[Theory]
		[InlineData("kiss://open/LeaguesScreen", typeof(Kiss.UI.Leagues.LeaguesScreenView))]
		[InlineData("kiss://open/NoSuchScreen", typeof(LobbyScreenView))]
		public void DeepLinkOpensTheScreenItNamesInsteadOfTheLobby(string link, Type view)
		{
			using (var game = new Game())
			{
				try
				{
					// The link is set before Start and cleared in finally so the next test does
					// not start from it.
					Application.absoluteURL = link;
					game.Start();
					Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType(view) is Component shown && shown.gameObject.activeInHierarchy, 30f));
					Engine.RunFor(1f);
					// After one more second the lobby is shown only for the unknown screen name.
					Assert.Equal(view == typeof(LobbyScreenView), Game.Shows<LobbyScreenView>());
				}
				finally
				{
					Application.absoluteURL = string.Empty;
				}
			}
		}

		[Fact]
		public void ServerPickerConnectsToTheChosenServerAndConsoleCommandsReachTheGame()
		{
			// A second server on a free loopback port plays the chosen staging server.
			Server staging = Server.Start("http://127.0.0.1:" + Loopback.FreePort());
			try
			{
				using var game = new Game();
				// Builds the scene against the default server before the picker settings are
				// changed and the root is activated.
				game.root = Kiss.Host.SceneBuilder.Build(game.url + "/");
				var settings = game.root.GetComponent<Kiss.Network.BackendConnectionSettings>();
				settings.selectServerOnStart = true;
				settings.serversSettings.Add(new Kiss.Network.BackendConnectionSettings.ServerSettings { name = "Staging", serverUrl = staging.url + "/", socketUrl = "ws" + staging.url.Substring(4) + "/socket" });
				game.root.SetActive(true);
				Engine.RunFor(0.5f);
				Assert.Contains("Label \"Product\"", Engine.Input("screen"));

				Engine.Input("type serversDropdown Staging");
				Engine.Input("press GameInitializer.OnServerSelected");
				game.WaitFor<LobbyScreenView>();
				Assert.Contains(staging.log, l => l.StartsWith("HTTP GET api/me/get"));
				// After the choice the default server receives no HTTP request at all.
				Assert.DoesNotContain(game.server.log, l => l.StartsWith("HTTP"));

				// A console command injects a popup event as if it came from the socket.
				Engine.Input("SendFakeSocketMessageSelf {\"method\":\"popup.simple-show\",\"data\":{\"header_text\":\"Console\",\"body_text\":\"Injected\",\"header_image_template\":\"\",\"body_image_template\":\"\"}}");
				Shown("descriptionText \"Injected\"");
			}
			finally
			{
				staging.Stop();
			}
		}

		private static T Parse<T>(string json)
		{
			// Lets test JSON use single quotes by turning each into a double quote before parsing.
			return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json.Replace('\'', '"'));
		}

		[Fact]
		public void UserTaskProgressFinishesOnlyItsTaskAndFinishOrSkipRemovesIt()
		{
			var tasks = new Kiss.Stats.Tasks { tasks = Parse<List<Kiss.Player.Task>>(
				"[{'taskId':1,'title':'a','subtasks':[{'count':0,'total':3}],'prizes':[]},{'taskId':2,'title':'b','subtasks':[],'prizes':[]}]") };
			int updates = 0;
			Kiss.Player.Task finished = null;
			tasks.onTasksUpdated += () => updates++;
			tasks.onTaskFinished += task => finished = task;

			// Unknown task 9 changes nothing and raises no update.
			tasks.UpdateTask(9, Parse<List<Kiss.Player.Subtask>>("[{'count':3,'total':3}]"), true);
			Assert.Equal(0, updates);
			tasks.UpdateTask(1, Parse<List<Kiss.Player.Subtask>>("[{'count':2,'total':3}]"), false);
			Assert.Equal(1, updates);
			Assert.Null(finished);
			Assert.Equal(2u, tasks.tasks[0].subtasks[0].count);
			// Only the finishing update reports task 1 through onTaskFinished and marks it
			// finished.
			tasks.UpdateTask(1, Parse<List<Kiss.Player.Subtask>>("[{'count':3,'total':3}]"), true);
			Assert.Equal(1u, finished.taskId);
			Assert.True(finished.isFinished);

			// Finishing removes task 1 and skipping removes task 2, leaving an empty list.
			tasks.FinishTask(1);
			Assert.Equal(new uint[] { 2 }, tasks.tasks.Select(t => t.taskId));
			tasks.SkipTask(2);
			Assert.Empty(tasks.tasks);
		}

		[Fact]
		public void DailyTaskIsInProgressUntilItsStagesAreDoneThenAsksToBeCollected()
		{
			int asked = 0;
			// The last constructor argument is a callback counted in asked; it runs once for the
			// completed but uncollected task and not for the other two.
			Kiss.Basic.DailyTask Task(string json) => new Kiss.Basic.DailyTask(Parse<Kiss.Config.DailyTaskData>(json), null, null, () => asked++);

			Assert.Equal(Kiss.Basic.DailyTaskStatus.inProgress, Task("{'id':1,'total_stages':2,'completed_stages':1}").dailyTaskData.dailyTaskStatus);
			Assert.Equal(0, asked);
			Assert.Equal(Kiss.Basic.DailyTaskStatus.tasksCompleted, Task("{'id':1,'total_stages':2,'completed_stages':2}").dailyTaskData.dailyTaskStatus);
			Assert.Equal(1, asked);
			Assert.Equal(Kiss.Basic.DailyTaskStatus.rewardCollected, Task("{'id':1,'total_stages':2,'completed_stages':2,'reward_collected':true}").dailyTaskData.dailyTaskStatus);
			Assert.Equal(1, asked);
		}
	}
}
