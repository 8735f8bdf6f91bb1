/*
 * Plays end-to-end room scenarios against the running game: entering a table, rounds and answers,
 * paid actions, chat, kicks, the first-room tutorial, gifts, offline kisses and the
 * king-of-the-room contest. EnterRoom and Play press the lobby Play button and push room.changed,
 * so each room test starts seated in room 1 once the room reports ready; TaskJobsTests reuses
 * them. Tests then push socket events, check outgoing requests through game.Sent and
 * game.server.log, and read the screen dump. Sounds gathers played clip names from log messages,
 * so each sound check covers only clips played after its call.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Kiss.Network;
using Kiss.Room;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Kiss.UI.PlayerProfileSettings;
using Kiss.UI.Room;
using Mellemex.Utils;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class RoomJobsTests
	{
		/// <summary>
		/// Round r1 in room 1, started by user 7, with users 7 and 42 taking part.
		/// </summary>
		private const string _roundStarted = "{\"roomId\":1,\"roundId\":\"r1\",\"fromUserId\":7,\"userIds\":[7,42]}";
		/// <summary>
		/// Spins from 7 to 42, the id these tests treat as the local player, as the kick and answer
		/// events below show.
		/// </summary>
		private const string _spinnedToMe = "{\"roomId\":1,\"roundId\":\"r1\",\"fromUserId\":7,\"toUserId\":42}";

		internal static void EnterRoom(Game game)
		{
			game.StartInLobby();
			Play(game);
		}

		internal static void Play(Game game)
		{
			// Counts the earlier room searches so the wait below needs a new one; this lets Play
			// run again after a restart or a return to the lobby.
			int searches = game.Count("api/room/search");
			Engine.Input("press LobbyScreenView.OnPlayButtonPressed");
			Assert.True(Engine.RunUntil(() => game.Count("api/room/search") > searches, 10));
			// The pushed room.changed for room 1 is what moves the client from searching into the
			// room in these tests.
			game.server.Push("room.changed", "{\"roomId\":1}");
			game.WaitFor<RoomScreenView>();
			Assert.True(Engine.RunUntil(() => RoomState.readOnly.isRoomReady, 10));
			// The extra 1.5 s lets the room screen settle before tests press its buttons.
			Engine.RunFor(1.5f);
		}

		private static List<string> Sounds()
		{
			var sounds = new List<string>();
			// Each call adds another log handler with its own list, so a list holds only clips
			// played after the call that made it.
			UnityEngine.Application.logMessageReceived += (message, stack, type) =>
			{
				if (message.StartsWith("AudioSource: play "))
				{
					sounds.Add(message.Substring("AudioSource: play ".Length));
				}
			};
			return sounds;
		}

		[Fact]
		public void TheLobbyShowsMyStatus()
		{
			// The league state has 7200 s left and a score of 120; after the one-second run below
			// the timer reads 1h. 59m.
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"clan_league_state\":{\"league_id\":1,\"time_left\":7200,\"status\":\"active\",\"score\":120}}")).StartInLobby())
			{
				Engine.RunFor(1f);

				string screen = Engine.Input("screen");
				// Name, 1500 coins and 10 kisses are the default profile values the lobby must
				// show.
				Assert.Contains("_nameText \"Local User\"", screen);
				Assert.Contains("_coinsPanel\n      _valueText \"1500\"", screen);
				Assert.Contains("_kissesStatsPanel [button]\n      _icon\n      _countText \"10\"", screen);
				Assert.Contains("ContestLobbyWidget(Clone)", screen);
				// The widget title follows the league state, and the timer text is matched by
				// prefix only, so the seconds do not matter.
				Assert.Contains("ClubLeagueLobbyWidget(Clone)\n      _icon\n      _back\n      _titleText \"Wood clubs\"\n      _timer\n        _text \"1h. 59m.", screen);
				Assert.Contains("_additionalInfoText \"\"\n      _valueText \"120\"", screen);
				Assert.Contains("_titleText \"Kiss marathon\"", screen);
				Assert.Contains("_title \"Stickers booster\"", screen);
			}
		}

		[Fact]
		public void PlayEntersARoomWithItsPlayers()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				// Presses a seat so the player panel with the profile button clicked below is
				// open.
				Engine.Input("press PlayerSlot.OnPressed");

				Assert.Contains("\"Anna\"", Engine.Input("screen"));
				Assert.True(game.Sent("api/tutorial/get"));
				Assert.True(game.Sent("api/room/get"));
				// The chat list is requested with the room id taken from room.changed.
				Assert.True(game.Sent("api/chat/list", "roomId=1"));

				Engine.Input("click _profileButton");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				// The contacts button text is loaded after the profile screen opens, hence the
				// wait.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_contactsButtonTitleText \"Add to contacts\""), 5f));
			}
		}

		[Fact]
		public void PlayARoundAndAnswerTheKiss()
		{
			using (var game = new Game())
			{
				List<string> sounds = Sounds();
				EnterRoom(game);
				game.server.Push("room.started", _roundStarted);
				game.server.Push("room.spinned", _spinnedToMe);
				Engine.RunFor(1.5f);
				Assert.Contains("\"Wanna kiss?\"", Engine.Input("screen"));
				// Spinning to the local player plays the bottle clip and then the deadline clip,
				// in that order and nothing else.
				Assert.Equal(new[] { "bottle", "deadline" }, sounds);

				Engine.Input("press AnswerButtons.OnYesPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/room/answer", "answer=1"), 5));
				// The answer names 7 as sender and 42 as receiver; after it the spinning player's
				// answer reads Yes and the 5 league points show.
				game.server.Push("room.answered", "{\"roomId\":1,\"roundId\":\"r1\",\"answer\":1,\"fromUserId\":7,\"toUserId\":42,\"senderId\":7,\"receiverId\":42}");
				game.server.Push("room.league_points", "{\"roomId\":1,\"points\":5,\"tour_points\":5,\"userId\":42}");
				Engine.RunFor(0.5f);
				Assert.Equal(PlayerAnswer.Yes, RoomState.readOnly.spinningPlayer.answer);
				Assert.Contains("_valueText \"5\"", Engine.Input("screen"));
			}
		}

		[Fact]
		public void BuyAHigherChanceUntilTheCoinsAreShort()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				game.server.Push("room.started", _roundStarted);
				Engine.RunFor(0.3f);
				Engine.Input("press IncreaseChanceButton.OnButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/room/incrementChance"), 5));
				Engine.RunFor(0.3f);
				// After one purchase the button caption shows 2000 as the next price.
				Assert.Contains("_amountCaption \"2000\"", Engine.Input("screen"));
				game.server.Push("room.incrementedChance", "{\"roomId\":1,\"roundId\":\"r1\",\"senderId\":7,\"fromUserId\":7,\"percent\":20}");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_text \"Anna increased chance\""), 5));

				Engine.Input("press IncreaseChanceButton.OnButtonPressed");
				game.WaitFor<NotEnoughMoneyDialogView>();
				// The second press is stopped on the client by the coin check, which opens the
				// short-of-coins dialog.
				Assert.Contains("\"You are short of 500 Coins\"", Engine.Input("screen"));
				// Exactly one incrementChance request reaches the server, proving the second press
				// sent nothing.
				Assert.Single(game.server.log, l => l.Contains("api/room/incrementChance"));
			}
		}

		[Fact]
		public void ChangeTableGoInternationalAndLeave()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				Engine.Input("press RoomScreenView.OnShowExitDropdownPressed");
				Engine.Input("press ChangeRoomDropdown.OnRandomRoomPressed");
				// A random table sends is_foreign=false; the international choice below sends
				// is_foreign=true.
				Assert.True(Engine.RunUntil(() => game.Sent("api/room/change", "is_foreign=false"), 5));
				game.server.Push("room.changed", "{\"roomId\":1}");
				Engine.RunFor(2f);

				Engine.Input("press RoomScreenView.OnShowExitDropdownPressed");
				Engine.Input("press ChangeRoomDropdown.OnInternationalRoomPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/room/change", "is_foreign=true"), 5));
				game.server.Push("room.changed", "{\"roomId\":1}");
				Engine.RunFor(2f);

				Engine.Input("press RoomScreenView.OnShowExitDropdownPressed");
				Engine.Input("press ChangeRoomDropdown.OnExitRoomPressed");
				game.WaitFor<LobbyScreenView>();
				Assert.True(game.Sent("api/room/exit", "exit_now=true"));
				// Three room/get requests: one on entry and one after each of the two room.changed
				// pushes; leaving to the lobby adds none.
				Assert.Equal(3, game.server.log.Count(l => l.StartsWith("HTTP GET api/room/get")));
			}
		}

		[Fact]
		public void JoinAFriendsTableAndLeaveTheQueue()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				Engine.Input("press RoomScreenView.OnShowExitDropdownPressed");
				Engine.Input("press ChangeRoomDropdown.OnJoinFriendPressed");
				game.WaitFor<JoinFriendDialogView>();
				Assert.Contains("\"Boris, 30\"", Engine.Input("screen"));

				Engine.Input("click Content/_profileButtonPrefab(Clone)/_playerButton");
				game.WaitFor<MessageDialogView>();
				// The queue request posts the chosen friend's id, 44, checked on the last
				// sit_down_to_friend line.
				Assert.Contains("HTTP POST api/room/sit_down_to_friend {\"friend_id\":44", game.server.log.Last(l => l.Contains("sit_down_to_friend")));
				string screen = Engine.Input("screen");
				Assert.Contains("\"You are in the queue\"", screen);
				Assert.Contains("_friendName \"Boris\"", screen);

				Engine.Input("press ChangeRoomDropdown.OnLeaveQueuePressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/room/remove_from_queue"), 5));
				Engine.RunFor(0.3f);
				Engine.Input("press RoomScreenView.OnShowExitDropdownPressed");
				// Reopening the dropdown after leaving the queue shows no queue block.
				Assert.DoesNotContain("_joinQuedeBlock", Engine.Input("screen"));
			}
		}

		[Fact]
		public void KickAPlayerAndBuyProtectionFromAKick()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				Engine.Input("press PlayerSlot.OnPressed");
				Engine.Input("click _kickButton");
				Assert.True(Engine.RunUntil(() => game.Sent("api/kick/kick", "receiverId=7"), 5));

				// Sounds is called after the kick request, so only the two beat clips of the
				// kicked event are counted.
				List<string> sounds = Sounds();
				game.server.Push("kick.kicked", "{\"roomId\":1,\"senderId\":7,\"receiverId\":42}");
				game.WaitFor<YouKickedDialogView>();
				Assert.Equal(new[] { "beat", "beat" }, sounds);
				string screen = Engine.Input("screen");
				Assert.Contains("\"Anna kicked you\"", screen);
				// The protection price shown in the dialog is 100.
				Assert.Contains("_saveCostText \"100\"", screen);
				Engine.RunFor(1f);
				// The dialog's countdown shows digits after a second; the value itself is not
				// checked.
				Assert.Matches("_timer \"\\d+\"", Engine.Input("screen"));
				Engine.Input("press YouKickedDialogView.OnSavePressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/kick/save", "receiverId=42"), 5));
			}
		}

		[Fact]
		public void NoSoundPlaysAfterTheSettingsSwitchTurnsItOffNorAfterARestart()
		{
			using (var game = new Game())
			{
				List<string> sounds = Sounds();
				game.StartInLobby();
				Engine.Input("press ProfilePanel.OnSettingsButtonPressed");
				game.WaitFor<ProfileSettingsScreenView>();
				// Turning sound off is saved through api/me/save; the checks after the restart
				// show it still holds in the next run.
				Engine.Input("click _soundSwitch");
				Assert.True(Engine.RunUntil(() => game.Sent("api/me/save"), 5));
				Engine.Input("press ProfileSettingsScreenView.OnBackButtonPressed");
				game.WaitFor<LobbyScreenView>();

				Play(game);
				game.server.Push("kick.kicked", "{\"roomId\":1,\"senderId\":7,\"receiverId\":42}");
				game.WaitFor<YouKickedDialogView>();
				// Even the kicked event, which plays two beats with sound on, plays nothing now.
				Assert.Empty(sounds);

				game.Restart();
				// A fresh list after the restart so silence is checked for the new run alone.
				sounds = Sounds();
				game.WaitFor<LobbyScreenView>();
				Play(game);
				game.server.Push("room.started", _roundStarted);
				game.server.Push("room.spinned", _spinnedToMe);
				Engine.RunFor(1.5f);
				Assert.Contains("\"Wanna kiss?\"", Engine.Input("screen"));
				// The spin to the local player, which plays two clips with sound on, plays none
				// here.
				Assert.Empty(sounds);
			}
		}

		[Fact]
		public void ChatSendReceiveAndTranslate()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				// A blank message is typed first; the Single check below shows it sent no request.
				Engine.Input("type _textInput ");
				Engine.Input("type _textInput Hi all");
				Assert.True(Engine.RunUntil(() => game.Sent("api/chat/send"), 5));
				Assert.Contains("HTTP POST api/chat/send {\"message\":\"Hi all\",\"receivers\":[]}", game.server.log);
				Assert.Single(game.server.log, l => l.Contains("api/chat/send"));

				game.server.Push("chat.new", "{\"roomId\":1,\"chatMessage\":{\"text\":\"Privet\",\"receivers\":[],\"lang\":\"ru\",\"user\":{\"userId\":7,\"firstName\":\"Anna\"}}}");
				Engine.RunFor(0.5f);
				string screen = Engine.Input("screen");
				Assert.Contains("_text \"Hi all\"", screen);
				// The received line is rendered as colored rich text with the sender's name before
				// the message.
				Assert.Contains("Anna: </color><color=#1c1c1c>Privet</color>", screen);

				// Selecting the message first gives the translate button its target.
				Engine.Input("click ChatMessageView(Clone)/_msgButton");
				Engine.Input("press RoomChatView.OnTranslateButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/translator/translate"), 5));
				Engine.RunFor(0.5f);
				Assert.Contains("_translatedText \"<color=#1c1c1c>Hello</color>\"", Engine.Input("screen"));
			}
		}

		[Fact]
		public void SendAQuickMessage()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				Engine.Input("press PlayerSlot.OnPressed");
				Assert.Contains("_quickText \"Hi, beauty!\"", Engine.Input("screen"));

				Engine.Input("click _quickMessageWidgetPrefab(Clone)/_quickButton");
				Assert.True(Engine.RunUntil(() => game.Sent("api/quickMessages/send"), 5));
				Assert.Contains("HTTP POST api/quickMessages/send {\"receiver_id\":7,\"msg_id\":\"hi\",\"placement\":\"room\"}", game.server.log);
				Engine.RunFor(0.5f);
				Assert.Contains("\"Sended: \"Hi, beauty!\"\"", Engine.Input("screen"));
			}
		}

		[Fact]
		public void SendAnActionToAPlayer()
		{
			// The profile owns frames f1; the second SmartOptions answer lists f1 and f2 with
			// action ids 1 and 2 and a template URL on the game's server.
			using (var game = Game.Answering(("api/me/get", "{\"actions_state\":{},\"active_goods\":[{\"id\":\"f1\",\"type\":\"frames\"}]}")))
			{
				// The {id} in the template is filled per item, giving actions/1 and actions/2 as
				// checked below.
				game.Answer("api/SmartOptions/get", "{\"unique_animation_items_enabled\":true,\"unique_animation_items\":[{\"type\":\"frames\",\"actions_animations\":\"" + game.url + "/actions/{id}\",\"items\":["
					+ "{\"id\":\"f1\",\"type\":\"frames\",\"action_id\":1,\"action_cost\":10},{\"id\":\"f2\",\"type\":\"frames\",\"action_id\":2,\"action_cost\":10}]}]}");
				EnterRoom(game);
				Assert.True(game.Sent("actions/1"));
				Assert.True(game.Sent("actions/2"), "the frames after a failed one were not loaded");
				Engine.Input("press PlayerSlot.OnPressed");
				Engine.Input("click _actionButton");
				// Prefix match: the body starts with action 1 for receiver 7, and the rest is not
				// checked.
				Assert.True(Engine.RunUntil(() => game.Sent("api/actions/execute", "{\"action_id\":1,\"receiver_id\":7,"), 5));

				game.server.Push("actions.got_action", "{\"actionId\":1,\"receiverId\":7,\"roomId\":1,\"sender\":{\"userId\":42,\"firstName\":\"Local User\"},\"message\":\"Local User gave Anna five\"}");
				Engine.RunFor(0.5f);
				Assert.Contains("_text \"Local User gave Anna five\"", Engine.Input("screen"));
			}
		}

		[Fact]
		public void APlayerEnteringWithAnEffectThatFailsToLoadStillTakesTheSeat()
		{
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"effectsEnabled\":true,\"effects\":{\"template\":\"\",\"room_enter_effect\":[{\"effectId\":1,\"rarity\":1}]}}")))
			{
				// The template {type}_{id} becomes RoomEnter_1 for the entering player's effect 1
				// of effectType 0, as the awaited request shows.
				game.Answer("api/SmartOptions/get", "{\"roomAvatarEffectTemplate\":\"" + game.url + "/effects/{type}_{id}\"}");
				EnterRoom(game);
				game.server.Push("room.userEnter", "{\"roomId\":1,\"position\":3,\"user\":{\"userId\":8,\"firstName\":\"Olga\",\"active_effects\":[{\"effectId\":1,\"effectType\":0}]}}");
				Assert.True(Engine.RunUntil(() => game.Sent("effects/RoomEnter_1"), 5));
				UnityEngine.Animator slot = UnityEngine.Object.FindObjectOfType<RoomScreenView>().playerSlots[3].GetComponent<UnityEngine.Animator>();
				// Seat 3, the position in the userEnter event, must reach presence true on its
				// animator.
				Assert.True(Engine.RunUntil(() => slot.GetBool("presence"), 5));
			}
		}

		[Fact]
		public void ANewPlayerGoesThroughTheFirstRoomTutorial()
		{
			// Eleven bots with ids 101 to 111 plus the local user 42 give twelve players for the
			// tutorial table.
			string players = string.Join(",", Enumerable.Range(101, 11).Select(id => "{\"userId\":" + id + ",\"firstName\":\"Bot\",\"sex\":2,\"photo\":{},\"leagueCups\":[]}").Append("{\"userId\":42,\"sex\":1,\"photo\":{}}"));
			using (var game = Game.Answering(("api/session", "{\"is_new\":true}"), ("api/me/get", "{\"photo\":{}}"), ("api/tutorial/get", "{\"result\":{\"state\":1,\"coins_count\":100,\"gift_id_female\":7,\"gift_id_male\":7,\"players\":[" + players + "]}}")))
			{
				// Waits up to 20 s for a text in the screen dump; tutorial steps arrive with
				// delays.
				bool Panel(string text) => Engine.RunUntil(() => Engine.Input("screen").Contains(text), 20);
				game.StartInLobby();
				// Play is pressed only after the profile gender reads Male.
				Assert.True(Engine.RunUntil(() => Stats.PlayerStats.readOnly.profile.gender == Gender.Male, 10));
				Engine.Input("press LobbyScreenView.OnPlayButtonPressed");
				Assert.True(Panel("_stepName \"Your turn\""));
				Engine.Input("click _tutorial/_nextButton");
				Assert.True(Panel("_stepName \"Kiss\""));
				Engine.Input("press AnswerButtons.OnYesPressed");
				Assert.True(Panel("_stepName \"First kiss\""));
				Engine.Input("click _tutorial/_nextButton");
				Assert.True(Panel("_stepName \"Next player turn\""));
				Engine.Input("press IncreaseChanceButton.OnButtonPressed");
				// Pressing the chance button here moves the tutorial on to the slot step.
				Assert.True(Panel("_stepDescription \"Press slot\""));
				Engine.Input("press PlayerSlot.OnPressed");
				Engine.RunFor(0.5f);
				Engine.Input("click _profileButton");
				Assert.True(Panel("_stepName \"Player profile\""));
				Engine.Input("click _tutorial/_nextButton");
				Engine.RunFor(0.5f);
				Engine.Input("click _tutorial/_nextButton");
				Assert.True(Panel("_stepDescription \"Press back\""));
				Engine.Input("press ProfileScreenView.OnBackButtonPressed");
				Assert.True(Panel("_stepDescription \"Send a gift\""));
				Engine.Input("press PlayerSlot.OnPressed");
				Engine.RunFor(0.5f);
				Engine.Input("click _giftButton");
				game.WaitFor<Kiss.UI.Shop.GiftsAndCollectionsShopView>();
				Engine.RunFor(0.5f);
				Engine.Input("press GiftItemView.OnPressed");
				Assert.True(Panel("_stepName \"You sended gift!\""));
				Engine.Input("click _tutorial/_nextButton");
				Assert.True(Panel("reward \"100\""));

				// Each of states 1 to 7 must have been sent to tutorial/set_state, one per
				// finished step.
				Assert.All(Enumerable.Range(1, 7), step => Assert.True(Engine.RunUntil(() => game.Sent("api/tutorial/set_state", "{\"state\":" + step + ","), 5f)));
				// The statistics event for the seventh step's next button must also have been
				// sent.
				Assert.True(game.Sent("api/statistics/send", "step_7_next_button_clicked"));
				Engine.Input("press RoomScreenView.OnTutorialAuthPressed");
				game.WaitFor<LinkSocnetDialogView>();
				Engine.Input("press LinkSocnetDialogView.Close");
				Assert.True(Engine.RunUntil(() => !Game.Shows<LinkSocnetDialogView>(), 5));
				Engine.Input("click _tutorial/exitButton");
				game.WaitFor<PersonalDataDialogView>();
			}
		}

		[Fact]
		public void PaidRoomRequestsThatFailGiveTheCoinsBack()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				game.server.Push("room.started", _roundStarted);
				Engine.RunFor(0.3f);
				game.server.Stop();
				// Stopping and dropping the server makes every later request fail, so each paid
				// press shows the deduction and then the refund.
				game.server = null;

				Engine.Input("press IncreaseChanceButton.OnButtonPressed");
				// The chance purchase takes 100 coins at once, 1500 to 1400, before any reply.
				Assert.Contains("_valueText \"1400\"", Engine.Input("screen"));
				Assert.True(Engine.RunUntil(() => Stats.PlayerStats.readOnly.money == 1500, 10));

				Engine.Input("press PlayerSlot.OnPressed");
				Engine.Input("click _kickButton");
				// The kick takes 50, 1500 to 1450; both go back to 1500 once the failed request is
				// handled.
				Assert.Contains("_valueText \"1450\"", Engine.Input("screen"));
				Assert.True(Engine.RunUntil(() => Stats.PlayerStats.readOnly.money == 1500, 10));
				Assert.Contains("_valueText \"1500\"", Engine.Input("screen"));
			}
		}

		[Fact]
		public void RoomStateFollowsTheRoundAndIgnoresStrangersAndOtherRooms()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				RoomStateReadOnly room = RoomState.readOnly;
				game.server.Push("room.started", _roundStarted);
				Assert.True(Engine.RunUntil(() => room.spinningPlayer != null, 5));
				// The spinning player comes from fromUserId 7, and no one is spun to yet.
				Assert.Equal(7UL, room.spinningPlayer.profile.userId);
				Assert.Null(room.spinnedToPlayer);

				game.server.Push("room.spinned", _spinnedToMe);
				Assert.True(Engine.RunUntil(() => room.spinnedToPlayer != null, 5));
				Assert.Equal(42UL, room.spinnedToPlayer.profile.userId);

				// senderId 99 is not at the table, so this answer is ignored.
				game.server.Push("room.answered", "{\"roomId\":1,\"roundId\":\"r1\",\"answer\":1,\"fromUserId\":7,\"toUserId\":42,\"senderId\":99,\"receiverId\":42}");
				// This answer comes from 42 with value 2, which maps to No on the spun-to player
				// while the spinning player stays at Nothing.
				game.server.Push("room.answered", "{\"roomId\":1,\"roundId\":\"r1\",\"answer\":2,\"fromUserId\":7,\"toUserId\":42,\"senderId\":42,\"receiverId\":7}");
				Assert.True(Engine.RunUntil(() => room.spinnedToPlayer.answer != PlayerAnswer.Nothing, 5));
				Assert.Equal(PlayerAnswer.No, room.spinnedToPlayer.answer);
				Assert.Equal(PlayerAnswer.Nothing, room.spinningPlayer.answer);

				// The exit for room 2 is ignored; the entry at position 12 is not seated, since
				// the list keeps twelve entries, indices 0 to 11; the exit of user 7 in room 1
				// empties seat 0.
				game.server.Push("room.userExit", "{\"roomId\":2,\"userId\":7}");
				game.server.Push("room.userEnter", "{\"roomId\":1,\"position\":12,\"user\":{\"userId\":9,\"firstName\":\"Vera\"}}");
				game.server.Push("room.userEnter", "{\"roomId\":1,\"position\":3,\"user\":{\"userId\":8,\"firstName\":\"Olga\"}}");
				game.server.Push("room.userExit", "{\"roomId\":1,\"userId\":7}");
				Assert.True(Engine.RunUntil(() => room.players[0] == null, 5));
				Assert.Equal(8UL, room.players[3].profile.userId);
				Assert.Equal(12, room.players.Count);
				Assert.DoesNotContain(room.players, p => p != null && p.profile != null && p.profile.userId == 9);
			}
		}

		[Fact]
		public void AGiftToSeveralPlayersGoesInOneRequestAndCostsForEach()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				// Reads the private _game field of GameInitializer by reflection to reach its
				// gifts controller directly.
				var gifts = ((global::Kiss.Game)typeof(GameInitializer).GetField("_game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.root.GetComponent<GameInitializer>())).giftsController;
				// Takes the first two seated players and looks up their full profiles in the room
				// state.
				var receivers = RoomState.readOnly.players.Take(2).Select(p => RoomState.instance.FindUserPlayer(p.profile.userId).profile).ToList();

				// For 100 of gift 7 the required amount is 2000, that is 10 per gift, times 100,
				// times two receivers, which is above the 1500 coins, so sending fails.
				Assert.False(gifts.TrySendGift(receivers, 7, 100, false, out uint required));
				Assert.Equal(2000u, required);
				// Two each costs 2 × 2 × 10 = 40, leaving 1500 − 40 = 1460.
				Assert.True(gifts.TrySendGift(receivers, 7, 2, false, out required));
				Assert.Equal(40u, required);
				Assert.Equal(1460UL, Stats.PlayerStats.readOnly.money);
				Assert.True(Engine.RunUntil(() => game.Sent("api/gift/send"), 5));
				// Single proves that both receivers go in one gift/send request.
				string request = game.server.log.Single(l => l.Contains("api/gift/send"));
				Assert.Contains("{\"receiverId\":7,\"gifts\":[{\"goods\":null,\"count\":2,\"giftId\":7,", request);
				Assert.Contains("{\"receiverId\":42,\"gifts\":[{\"goods\":null,\"count\":2,\"giftId\":7,", request);
			}
		}

		[Fact]
		public void AnswerTheNoviceOfflineKiss()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				game.server.Push("offline_room_kiss.received", "{\"timeout\":10,\"profile\":{\"userId\":7,\"firstName\":\"Anna\",\"sex\":2,\"age\":24}}");
				game.WaitFor<OfflineKissDialogView>();
				Assert.Contains("OfflineKissDlg(Clone)", Engine.Input("screen"));

				Engine.Input("press OfflineKissDialogView.OnYesClick");
				// Yes sends answer=1 with the sender's id; the No below sends answer=2.
				Assert.True(Engine.RunUntil(() => game.Sent("api/room/novice_offline_answer", "answer=1&userId=7"), 5));
				game.server.Push("offline_room_kiss.answered", "{\"answer\":1}");
				// The answered push closes the dialog, so a second offer can open it again.
				Assert.True(Engine.RunUntil(() => !Game.Shows<OfflineKissDialogView>(), 10));

				game.server.Push("offline_room_kiss.received", "{\"timeout\":10,\"profile\":{\"userId\":7,\"firstName\":\"Anna\",\"sex\":2,\"age\":24}}");
				game.WaitFor<OfflineKissDialogView>();
				Engine.Input("press OfflineKissDialogView.OnNoClick");
				Assert.True(Engine.RunUntil(() => game.Sent("api/room/novice_offline_answer", "answer=2&userId=7"), 5));
			}
		}

		[Fact]
		public void KingOfTheRoomWinAndCollectThePrize()
		{
			using (var game = new Game())
			{
				EnterRoom(game);
				// The state makes 42 the king with 5 points, which the start dialog must show.
				game.server.Push("king_room_state", "{\"players\":[{\"user_id\":42,\"points\":5}],\"time_left\":60,\"king\":42,\"now\":1,\"round_id\":1,\"max_prize\":100}");
				game.WaitFor<KingOfTheRoomCompetitionStartedDialogView>();
				Assert.Contains("_text \"The competition has begun\"", Engine.Input("screen"));
				Assert.Contains("_kingScoresText \"5\"", Engine.Input("screen"));

				game.server.Push("king_room_finish", "{\"winner\":{\"userId\":42,\"firstName\":\"Local User\"},\"reward\":100,\"last_round\":true,\"now\":2,\"round_id\":1}");
				// Waits up to 15 s, since the win dialog with the 100 reward follows the finish
				// push with a delay.
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_rewardAmount \"100\""), 15));
				Assert.Contains("_text \"Local User became the king of the room. REWARD 100:heart:\"", Engine.Input("screen"));

				Engine.Input("press KingOfTheRoomRoundWinDialogView.OnCollectRewardButtonPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/offers/king_of_room_reward"), 5));
				Assert.True(Engine.RunUntil(() => !Game.Shows<KingOfTheRoomRoundWinDialogView>(), 10));
			}
		}
	}
}
