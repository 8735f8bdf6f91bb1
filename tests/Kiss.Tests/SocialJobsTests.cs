/*
 * End-to-end tests of the social features: clubs, the player's profile and settings, private
 * messages, contacts, guests, complaints and message translation. Each test starts a Game with
 * scripted server answers and drives the UI with Engine.Input. It then checks the screen dump or
 * the active Text components, together with the server log, where requests appear as lines such as
 * HTTP POST api/clan/join followed by their JSON. Settle gives the UI half a second after a step,
 * and Screen also writes each dump to the test output. Club controller calls go straight through
 * Clans, which pulls the game object out of GameInitializer by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Kiss.UI;
using Kiss.UI.Clans;
using Kiss.UI.Dialogs;
using Mellemex.Utils;
using UnityStandIn;
using Xunit;
using Xunit.Abstractions;

namespace Kiss.Tests
{
	public class SocialJobsTests
	{
		private readonly ITestOutputHelper _out;

		public SocialJobsTests(ITestOutputHelper output)
		{
			_out = output;
		}

		/// <summary>
		/// Runs the engine until the condition holds or 0.5 seconds pass. With no condition, ()
		/// =&gt; false never holds, so it always runs the full half second. The result of RunUntil
		/// is discarded, so a condition that never holds does not fail the test.
		/// </summary>
		private static void Settle(Func<bool> condition = null)
		{
			Engine.RunUntil(condition ?? (() => false), 0.5f);
		}

		/// <summary>
		/// Looks for a substring in any Text component that is active in the hierarchy. Hidden
		/// texts and null text do not count, so this checks what is visible rather than the dump.
		/// </summary>
		private static bool Shows(string text)
		{
			return UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Any(t => t.gameObject.activeInHierarchy && t.text != null && t.text.Contains(text));
		}

		/// <summary>
		/// Returns the screen dump and echoes it to the test output, so every call adds to that
		/// test's log.
		/// </summary>
		private string Screen()
		{
			string screen = Engine.Input("screen");
			_out.WriteLine(screen);
			return screen;
		}

		/// <summary>
		/// Clan 7 is owned by user 42 and has two members, 42 and Anna (43). StartInMyClan answers
		/// api/me/get with user 42 in clan 7, which makes the local player this clan's owner.
		/// </summary>
		private const string _myClan = "{\"id\":7,\"name\":\"Night Owls\",\"description\":\"We spin at night\",\"icon\":1,\"users_count\":2,\"points\":120,\"is_closed\":false,\"owner_id\":42,"
			+ "\"users\":[{\"userId\":42,\"firstName\":\"Local User\",\"sex\":1},{\"userId\":43,\"firstName\":\"Anna\",\"age\":24,\"sex\":2,\"leagueCups\":[]}]}";

		/// <summary>
		/// The default answers come first and the test's answers are appended after them. The
		/// non-owner test passes a second api/clan/get and relies on that one taking effect.
		/// </summary>
		private static Game StartInMyClan(params (string request, string json)[] answers)
		{
			var game = Game.Answering(new[] { ("api/me/get", "{\"userId\":42,\"firstName\":\"Local User\",\"sex\":1,\"age\":25,\"clan_id\":7}"), ("api/clan/get", _myClan) }.Concat(answers).ToArray()).StartInLobby();
			Engine.Input("click _clanButton/_button");
			game.WaitFor<ClanScreenView>();
			Settle();
			return game;
		}

		/// <summary>
		/// Reads GameInitializer's private _game field by reflection to reach the clans controller.
		/// Renaming that field breaks every test that calls this method.
		/// </summary>
		private static ClansController Clans()
		{
			var initializer = UnityEngine.Object.FindObjectOfType<GameInitializer>();
			var game = (Kiss.Game)typeof(GameInitializer).GetField("_game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(initializer);
			return game.clans;
		}

		/// <summary>
		/// The profile answer carries two push settings, guests and leagues, both switched on. The
		/// route goes from the lobby to the profile and then to the settings before settling.
		/// </summary>
		private static Game StartInMySettings()
		{
			var game = Game.Answering(("api/me/get", "{\"userId\":42,\"firstName\":\"Local User\",\"sex\":1,\"age\":25,\"leagueCups\":[],"
				+ "\"pushSettings\":[{\"name\":\"Guests\",\"type\":\"guest\",\"value\":true},{\"name\":\"Leagues\",\"type\":\"league\",\"value\":true}]}")).StartInLobby();
			Engine.Input("press LobbyScreenView.OnPlayerIconPressed");
			game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
			Engine.Input("press ProfileScreenView.OnSettingsButtonPressed");
			game.WaitFor<Kiss.UI.PlayerProfileSettings.ProfileSettingsScreenView>();
			Settle();
			return game;
		}

		/// <summary>
		/// Each settings change sends one GET api/me/save with its fields in the query string. The
		/// array keeps log order, so index n holds save number n + 1.
		/// </summary>
		private static string[] Saves(Game game)
		{
			return game.server.log.Where(l => l.StartsWith("HTTP GET api/me/save")).ToArray();
		}

		/// <summary>
		/// Reads the unread counter's text by its path under the dialogs page, so the path must
		/// match the view's hierarchy.
		/// </summary>
		private static string Unread()
		{
			var view = UnityEngine.Object.FindObjectOfType<Kiss.UI.UserDialogs.DialogsScreenView>();
			return view.transform.Find("_dialogsPage/_unreadMessagesCounter/_counterText").GetComponent<UnityEngine.UI.Text>().text;
		}

		/// <summary>
		/// The default search answer lists Night Owls. Joining replaces the join section with a
		/// leave button and posts the clan's id 7.
		/// </summary>
		[Fact]
		public void FindAndJoinAClub()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("click _clanButton/_button");
				game.WaitFor<ClanSearchScreenView>();
				game.WaitSent("api/clan/search");
				Settle();
				Assert.Contains("_clanTitle \"Night Owls\"", Screen());

				Engine.Input("press ClanSearchElementWidget.OnClanButtonPressed");
				game.WaitFor<ClanScreenView>();
				Settle();
				Assert.Contains("_joinButton [button]", Screen());

				Engine.Input("click _joinButton");
				game.WaitSent("api/clan/join");
				Settle();
				string screen = Screen();
				Assert.DoesNotContain("_joinSection", screen);
				Assert.Contains("_leaveButton [button]", screen);
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/join") && l.Contains("\"id\":7"));
			}
		}

		/// <summary>
		/// Pressing create while the name is still empty must not even check the name. After typing
		/// Sunrise and choosing an emblem, create checks the name and then creates the club with
		/// icon 2. The player lands on its screen as a member.
		/// </summary>
		[Fact]
		public void CreateAClubWithANameAndAnEmblem()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("click _clanButton/_button");
				game.WaitFor<ClanSearchScreenView>();
				Engine.Input("press ClanSearchScreenView.OnClanCreateButtonPressed");
				game.WaitFor<ClanCreatingSettingsDialogView>();
				Assert.Contains("_title \"Club creating\"", Screen());

				Engine.Input("press ClanCreatingSettingsDialogView.OnClanCreateButtonPressed");
				Settle();
				Assert.False(game.Sent("api/clan/check_name"));

				Engine.Input("type _nameField Sunrise");
				Engine.Input("press ClanCreatingSettingsDialogView.OnEmblemSwitchButtonPressed");
				game.WaitFor<ClanEmblemChoosingDialogView>();
				Engine.Input("click _emblemButtonPrefab(Clone)/_playerButton");
				Engine.Input("click ClanEmblemChoosingDlg(Clone)/_button");
				Settle();
				Engine.Input("press ClanCreatingSettingsDialogView.OnClanCreateButtonPressed");
				game.WaitSent("api/clan/create");
				game.WaitFor<ClanScreenView>();
				Settle();
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/check_name") && l.Contains("\"name\":\"Sunrise\""));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/create") && l.Contains("\"name\":\"Sunrise\"") && l.Contains("\"icon\":2"));
				string screen = Screen();
				Assert.Contains("_leaveButton [button]", screen);
				Assert.DoesNotContain("_joinSection", screen);
			}
		}

		/// <summary>
		/// As owner, the settings dialog saves a new description, and deleting Anna asks for
		/// confirmation before posting remove_user for 43. Leaving as owner shows Confirm and needs
		/// a new owner: picking a profile sends change_owner for 43 plus leave, and the search
		/// screen follows.
		/// </summary>
		[Fact]
		public void ManageMyClubSettingsMembersAndLeaveWithANewOwner()
		{
			using (var game = StartInMyClan())
			{
				Engine.Input("click _optionsButton");
				game.WaitFor<ClanCreatingSettingsDialogView>();
				Assert.Contains("_title \"Club setting\"", Screen());
				Engine.Input("type _descriptionField Late owls");
				Engine.Input("click _saveSettingBtn");
				game.WaitSent("api/clan/update");
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/update") && l.Contains("\"description\":\"Late owls\""));

				Engine.Input("click _playerPrefab(Clone)/_deleteButton");
				game.WaitFor<ClanRemoveParticipaterMessageDialogView>();
				Assert.Contains("Are you sure you want to remove Anna from the club?", Screen());
				Engine.Input("click _buttonYes");
				game.WaitSent("api/clan/remove_user");
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/remove_user") && l.Contains("\"user_id\":43"));
				Settle();

				Engine.Input("click _leaveButton");
				game.WaitFor<ClanLeaveDialogView>();
				Assert.Contains("_buttonName \"Confirm\"", Screen());
				Engine.Input("click _profileButtonPrefab(Clone)/_playerButton");
				Engine.Input("click ClanLeaveDialog(Clone)/_button");
				game.WaitFor<ClanSearchScreenView>();
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/change_owner") && l.Contains("\"user_id\":43"));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/leave"));
			}
		}

		/// <summary>
		/// The default clan chat already holds Who spins tonight?. Typing in the chat input sends
		/// the message, and a clan_chat.new push from Anna shows next to the sent text.
		/// </summary>
		[Fact]
		public void ChatInMyClub()
		{
			using (var game = StartInMyClan())
			{
				Assert.Contains("Who spins tonight?", Screen());

				Engine.Input("type _chatView/_textInput Me, at ten");
				game.WaitSent("api/clan/send_message");
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/send_message") && l.Contains("\"message\":\"Me, at ten\""));
				game.server.Push("clan_chat.new", "{\"text\":\"See you there\",\"time\":1796947300,\"lang\":\"en\",\"user\":{\"userId\":43,\"firstName\":\"Anna\",\"sex\":2}}");
				Assert.True(Engine.RunUntil(() => Shows("See you there"), 5f));
				string screen = Screen();
				Assert.Contains("_text \"Me, at ten\"", screen);
			}
		}

		/// <summary>
		/// Calls the controller directly, and each World.Run has finished by the time the
		/// assertions read the ProgressStates. Arguments map in order: AcceptInvite(accept, 43, 5,
		/// 9) posts sender_id 43, message_id 5 and id 9.
		/// </summary>
		[Fact]
		public void ClubInvitationsAreSentAcceptedAndRejectedThroughTheController()
		{
			using (var game = StartInMyClan())
			{
				var invite = new ProgressState();
				var accept = new ProgressState();
				var reject = new ProgressState();
				World.Run(Clans().InviteUser(invite, 43));
				World.Run(Clans().AcceptInvite(accept, 43, 5, 9));
				World.Run(Clans().RejectInvite(reject, 44, 6, 10));

				Assert.True(invite.isSuccess && accept.isSuccess && reject.isSuccess);
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/invite_user") && l.Contains("\"receiver_id\":43"));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/accept_clan_invite") && l.Contains("\"sender_id\":43,\"message_id\":5,\"id\":9"));
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/clan/reject_clan_invite") && l.Contains("\"sender_id\":44,\"message_id\":6,\"id\":10"));
			}
		}

		/// <summary>
		/// With no clan in the profile, invite and leave fail on the client with User not in clan
		/// and send nothing. Server errors come back as they are in ProgressState.error. A failed
		/// join keeps the player outside, so leaving is still refused.
		/// </summary>
		[Fact]
		public void ClanRequestsAreRefusedOutsideAClanAndFailOnTheServersError()
		{
			using (var game = Game.Answering().StartInLobby())
			{
				var invite = new ProgressState();
				var leave = new ProgressState();
				World.Run(Clans().InviteUser(invite, 43));
				World.Run(Clans().Leave(leave));
				Assert.Equal("User not in clan", invite.error);
				Assert.Equal("User not in clan", leave.error);
				Assert.False(game.Sent("api/clan/invite_user") || game.Sent("api/clan/leave"));

				game.Answer("api/clan/accept_clan_invite", "{\"error\":\"clan_cooldown_error\"}");
				var accept = new ProgressState();
				World.Run(Clans().AcceptInvite(accept, 43, 5, 9));
				Assert.Equal("clan_cooldown_error", accept.error);

				game.Answer("api/clan/join", "{\"error\":\"clan_cooldown_error\"}");
				var join = new ProgressState();
				World.Run(Clans().Join(join, 7));
				Assert.Equal("clan_cooldown_error", join.error);
				var inClan = new ProgressState();
				World.Run(Clans().Leave(inClan));
				Assert.Equal("User not in clan", inClan.error);
			}
		}

		/// <summary>
		/// Anna owns the club here, and the first leave is answered with cannot_leave. The dialog
		/// closes, but clanId stays 7 and the clan screen remains.
		/// </summary>
		[Fact]
		public void AClanMemberWhoIsNotTheOwnerMayLeaveButNeitherEditNorRemove()
		{
			using (var game = StartInMyClan(("api/clan/get", _myClan.Replace("\"owner_id\":42", "\"owner_id\":43")), ("api/clan/leave", "{\"error\":\"cannot_leave\"}")))
			{
				Engine.Input("click _leaveButton");
				game.WaitFor<ClanLeaveDialogView>();
				Engine.Input("click ClanLeaveDialog(Clone)/_button");
				game.WaitSent("api/clan/leave");
				Assert.True(Engine.RunUntil(() => !Game.Shows<ClanLeaveDialogView>(), 5f));
				Settle();
				Assert.Equal(7, Kiss.Stats.PlayerStats.readOnly.profile.clanId);
				Assert.True(Game.Shows<ClanScreenView>());
				// With the error cleared, the member sees a leave button but no options button.
				// Neither of the two cloned member rows has an active delete button. The leave
				// dialog reads Leave, and leaving sends no change_owner.
				game.Answer("api/clan/leave", "{\"error\":null}");

				string screen = Screen();
				Assert.Contains("_leaveButton [button]", screen);
				Assert.DoesNotContain("_optionsButton", screen);
				Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Kiss.UI.Common.PlayerDataView>().Count(v => v.name.EndsWith("(Clone)")));
				Assert.DoesNotContain(UnityEngine.Object.FindObjectsOfType<Kiss.UI.Common.PlayerDataView>(), v => v.name.EndsWith("(Clone)") && v.transform.Find("_deleteButton").gameObject.activeSelf);

				Engine.Input("click _leaveButton");
				game.WaitFor<ClanLeaveDialogView>();
				Assert.Contains("_buttonName \"Leave\"", Screen());
				Engine.Input("click ClanLeaveDialog(Clone)/_button");
				game.WaitFor<ClanSearchScreenView>();
				Assert.True(game.Sent("api/clan/leave"));
				Assert.False(game.Sent("api/clan/change_owner"));
			}
		}

		/// <summary>
		/// The clan answer lists only Anna, with an empty actions_state. Opening her profile
		/// records a visit through guest/add with 43, and the contacts button toggles between
		/// delete and add, posting each request. The actions menu offers Give five once, and its
		/// slot executes action 1 on 43. The message button opens the personal dialog.
		/// </summary>
		[Fact]
		public void LookAtAPlayersProfileAddToContactsAndWriteToThem()
		{
			using (var game = Game.Answering(("api/clan/get", "{\"users\":[{\"userId\":43,\"firstName\":\"Anna\",\"age\":24,\"sex\":2,\"leagueCups\":[],\"actions_state\":{}}]}")).StartInLobby())
			{
				Engine.Input("click _clanButton/_button");
				game.WaitFor<ClanSearchScreenView>();
				game.WaitSent("api/clan/search");
				Settle();
				Engine.Input("press ClanSearchElementWidget.OnClanButtonPressed");
				game.WaitFor<ClanScreenView>();
				Settle();
				Engine.Input("click _playerPrefab(Clone)/_playerButton");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				Settle();
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/guest/add") && l.Contains("43"));
				string profile = Screen();
				Assert.Contains("_nameText \"Anna, \"", profile);
				Assert.Contains("_contactsButtonTitleText \"Delete from contacts\"", profile);

				Engine.Input("press ProfileScreenView.OnContactsButtonPressed");
				game.WaitSent("api/contacts/delete_user");
				Assert.Contains("_contactsButtonTitleText \"Add to contacts\"", Screen());
				Engine.Input("press ProfileScreenView.OnContactsButtonPressed");
				game.WaitSent("api/contacts/add_user");
				Assert.Contains("_contactsButtonTitleText \"Delete from contacts\"", Screen());
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/contacts/add_user") && l.Contains("\"userId\":43"));

				Engine.Input("click _actionsMenueButton");
				game.WaitFor<ActionsMenueDialogView>();
				Assert.Contains("_buttonCaption \"Give five 1 times\"", Screen());
				Engine.Input("press ActionsMenueActionSlot.OnPressed");
				game.WaitSent("api/actions/execute", "\"action_id\":1,\"receiver_id\":43");

				Engine.Input("press ProfileScreenView.OnSendMessageButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.PersonalDialogScreenView>();
			}
		}

		/// <summary>
		/// Photo gives a path to a picture in a Holidays folder, and KISS_PHOTO_ALBUM points the
		/// album at that folder. The last used network is set before start. The folder name becomes
		/// the album title, and saving sends editPhoto with the picture's file URI.
		/// </summary>
		[Fact]
		public void ChangeMyPhotoFromTheSocialNetworksAlbum()
		{
			using (var game = new Game())
			{
				string photo = game.Photo("Holidays/sea.png");
				game.Setting("KISS_PHOTO_ALBUM", Path.GetDirectoryName(photo));
				UnityEngine.PlayerPrefs.SetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey, "VkontakteSocialNetwork");
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnPlayerIconPressed");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				Settle();
				Assert.Contains("_nameText \"Local User, \"", Screen());

				Engine.Input("press ProfileScreenView.OnChangePhotoButtonPressed");
				game.WaitFor<Kiss.UI.PlayerProfile.ChangePhoto.PhotoAlbumsScreenView>();
				Settle();
				Assert.Contains("_titleText \"Holidays\"", Screen());
				Engine.Input("press PhotoAlbumItem.OnClick");
				game.WaitFor<Kiss.UI.PlayerProfile.ChangePhoto.PhotosScreenView>();
				Settle();
				Engine.Input("press PhotoItem.OnClick");
				Engine.Input("press PhotosScreenView.OnSaveButtonPressed");
				game.WaitSent("api/me/editPhoto", new Uri(photo).AbsoluteUri);
			}
		}

		/// <summary>
		/// Without KISS_GALLERY_IMAGE the photo button opens no albums screen and uploads nothing.
		/// Once the setting names a picture, the same press sends update_photo.
		/// </summary>
		[Fact]
		public void ADevicePlayerChangesThePhotoFromTheGallery()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnPlayerIconPressed");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				Engine.Input("press ProfileScreenView.OnChangePhotoButtonPressed");
				Settle();
				Assert.False(Game.Shows<Kiss.UI.PlayerProfile.ChangePhoto.PhotoAlbumsScreenView>());
				Assert.False(game.Sent("api/me/update_photo"));

				game.Setting("KISS_GALLERY_IMAGE", game.Photo("photo.png"));
				Engine.Input("press ProfileScreenView.OnChangePhotoButtonPressed");
				game.WaitSent("api/me/update_photo");
			}
		}

		/// <summary>
		/// Each change is saved at once and counted by Saves. The picked day arrives as Unix
		/// seconds: 7305 days × 86400 = 631152000. Dropdown index 1 saves sex=2, and the guest push
		/// switch sets its value to false inside an escaped JSON field.
		/// </summary>
		[Fact]
		public void EditMySettingsNameBirthdaySexPrivacyPushAndSound()
		{
			using (var game = StartInMySettings())
			{
				Engine.Input("type _nameInputField Lena");
				Assert.True(Engine.RunUntil(() => Saves(game).Length == 1, 5f));
				Assert.Contains("firstName=Lena", Saves(game)[0]);
				Assert.True(Engine.RunUntil(() => Shows("Save successfull"), 5f));

				NativePicker.PickNextDate(new DateTime(1990, 1, 1));
				Engine.Input("press ProfileSettingsScreenView.OnAgeButtonPressed");
				Assert.True(Engine.RunUntil(() => Saves(game).Length == 2, 5f));
				Assert.Contains("birthday=631152000", Saves(game)[1]);

				UnityEngine.Object.FindObjectOfType<Kiss.UI.PlayerProfileSettings.ProfileSettingsScreenView>().GetComponentInChildren<UnityEngine.UI.Dropdown>().value = 1;
				Assert.True(Engine.RunUntil(() => Saves(game).Length == 3, 5f));
				Assert.Contains("sex=2", Saves(game)[2]);

				Engine.Input("click _hideAgeSwitch");
				Assert.True(Engine.RunUntil(() => Saves(game).Length == 4, 5f));
				Assert.Contains("isAgeHidden=true", Saves(game)[3]);

				Engine.Input("click _guestNotificationSwitch");
				Assert.True(Engine.RunUntil(() => Saves(game).Length == 5, 5f));
				Assert.Contains("\"value\":false", Uri.UnescapeDataString(Saves(game)[4]));

				Engine.Input("click _soundSwitch");
				Assert.True(Engine.RunUntil(() => Saves(game).Length == 6, 5f));
				Settle();
				// The sound switch also stores isSoundOff as 1, and the name typed earlier is
				// still in the field.
				Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt(PlayerPrefsKeys.isSoundOff));
				Assert.Contains("_nameInputField [input \"Lena\"]", Screen());

				Engine.Input("type _nameInputField Ann & Bo");
				Assert.True(Engine.RunUntil(() => Saves(game).Length == 7, 5f));
				// Spaces and & are percent-encoded as %20 and %26, giving Ann%20%26%20Bo, so the &
				// cannot start a new field before birthday=.
				Assert.Contains("firstName=Ann%20%26%20Bo&birthday=", Saves(game)[6]);
			}
		}

		/// <summary>
		/// An empty name shows an error and the field returns to Local User. Anastasia-Konstantina
		/// is 9 + 1 + 11 = 21 characters, one over the limit of 20. A birthday ten years back is
		/// under 18, so the age button keeps 25. None of these sends a save.
		/// </summary>
		[Fact]
		public void SettingsRefuseAnEmptyOrLongNameAndAnAgeUnderTheAdultAge()
		{
			using (var game = StartInMySettings())
			{
				Engine.Input("type _nameInputField ");
				Assert.True(Engine.RunUntil(() => Shows("Incorrectly entered name!"), 5f));
				Assert.Contains("_nameInputField [input \"Local User\"]", Screen());

				Engine.Input("type _nameInputField Anastasia-Konstantina");
				Assert.True(Engine.RunUntil(() => Shows("The name can not be longer than 20 characters"), 5f));

				NativePicker.PickNextDate(DateTime.Now.AddYears(-10));
				Engine.Input("press ProfileSettingsScreenView.OnAgeButtonPressed");
				Assert.True(Engine.RunUntil(() => Shows("You can not set an age less than 18 years"), 5f));
				Assert.Contains("_ageButtonTitleText \"25\"", Screen());
				Assert.Empty(Saves(game));
			}
		}

		/// <summary>
		/// The default chats list Anna, 24 with Hi there. Opening her dialog marks it read for
		/// interlocutor 43, typing sends to receiver 43, and a pushed reply shows next to the sent
		/// text. Blocking swaps in the unblock button, unblocking posts remove, and clearing the
		/// history posts clear_chat and returns to the list.
		/// </summary>
		[Fact]
		public void PrivateMessagesListReadSendReceiveBlockAndClear()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnDialogsListButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.DialogsScreenView>();
				game.WaitSent("api/messenger/get_chats");
				Settle();
				string list = Screen();
				Assert.Contains("_userName \"Anna, 24\"", list);
				Assert.Contains("_lastMessage \"Hi there\"", list);

				Engine.Input("press DialogElementWidget.OnDialogButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.PersonalDialogScreenView>();
				game.WaitSent("api/messenger/read_messages");
				Settle();
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/messenger/read_messages") && l.Contains("\"interlocutor_id\":43"));
				Assert.Contains("Hi there", Screen());

				Engine.Input("type _inputFieldMessage Hello Anna");
				game.WaitSent("api/messenger/send_message");
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/messenger/send_message") && l.Contains("\"receiver_id\":43,\"text\":\"Hello Anna\""));
				game.server.Push("messenger.receive_message", "{\"message\":{\"message\":{\"time\":1796947300,\"text\":\"Are you in?\",\"direction\":true,\"lang\":\"en\"},"
					+ "\"sender\":{\"userId\":43,\"firstName\":\"Anna\",\"sex\":2},\"unreaded_count\":1}}");
				Assert.True(Engine.RunUntil(() => Shows("Are you in?"), 5f));
				Assert.True(Shows("Hello Anna"));

				Engine.Input("press PersonalDialogScreenView.OnBlacklistAddButtonPressed");
				game.WaitSent("api/blackList/add");
				Assert.Contains("_unblockUserBtnObj", Screen());
				Engine.Input("press PersonalDialogScreenView.OnBlacklistRemoveButtonPressed");
				game.WaitSent("api/blackList/remove");

				Engine.Input("press PersonalDialogScreenView.OnClearStoryButtonPressed");
				game.WaitSent("api/messenger/clear_chat");
				game.WaitFor<Kiss.UI.UserDialogs.DialogsScreenView>();
			}
		}

		/// <summary>
		/// The default contacts are Anna and Boris. Typing zoe matches neither and shows the search
		/// stub, and an empty search brings both back. ANN still finds Anna, so the match ignores
		/// case. Opening a contact fetches profile 43.
		/// </summary>
		[Fact]
		public void BrowseAndSearchMyContactsAndOpenOne()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnContactsButtonPressed");
				game.WaitFor<Kiss.UI.Contacts.ContactsScreenView>();
				Settle();
				Assert.True(Shows("Anna, 24") && Shows("Boris, 30"));

				Engine.Input("type _searchInputField zoe");
				Assert.False(Shows("Boris, 30") || Shows("Anna, 24"));
				Assert.Contains("_searchStub", Screen());
				Engine.Input("type _searchInputField ");
				Assert.DoesNotContain("_searchStub", Screen());
				Engine.Input("type _searchInputField ANN");
				Assert.True(Shows("Anna, 24"));
				Assert.False(Shows("Boris, 30"));

				Engine.Input("press ContactsElementWidget.OnContactButtonPressed");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				game.WaitSent("api/profile/get");
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP GET api/profile/get") && l.Contains("userId=43"));
				Settle();
				Assert.Contains("_nameText \"Anna, \"", Screen());
				Assert.Contains("_contactsButtonTitleText \"Delete from contacts\"", Screen());
			}
		}

		/// <summary>
		/// VIP status opens the guests list, which shows Anna with 3 visits. Pressing a guest opens
		/// that guest's profile.
		/// </summary>
		[Fact]
		public void AVipPlayerSeesWhoVisitedTheProfile()
		{
			using (var game = Game.Answering(("status", "{\"vip\":true,\"vip_finish_time\":4102444800}")).StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnGuestsButtonPressed");
				game.WaitFor<Kiss.UI.Guests.GuestsScreenView>();
				game.WaitSent("api/guest/list");
				Settle();
				string screen = Screen();
				Assert.Contains("_userName \"Anna", screen);
				Assert.Contains("_visitCounter \"3\"", screen);

				Engine.Input("press GuestsElementWidget.OnGuestButtonPressed");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				game.WaitSent("api/profile/get");
			}
		}

		/// <summary>
		/// Without VIP, the guests button shows the VIP sale dialog instead, which leads to the VIP
		/// screen. The guest list is never requested.
		/// </summary>
		[Fact]
		public void APlayerWithoutVipIsOfferedVipInsteadOfTheGuests()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnGuestsButtonPressed");
				game.WaitFor<VipSalePointGuestDialogContent>();
				Engine.Input("press VipSalePointGuestDialogContent.OnGetVipPressed");
				game.WaitFor<Kiss.UI.Vip.VipScreenView>();
				Assert.False(Game.Shows<Kiss.UI.Guests.GuestsScreenView>());
				Assert.False(game.Sent("api/guest/list"));
			}
		}

		/// <summary>
		/// Sending with no reason chosen and an empty comment is refused on the client. With reason
		/// index 3 and a comment, the post carries userId 43, reason 3 and the comment in that
		/// order. A thank-you message then shows and the profile returns.
		/// </summary>
		[Fact]
		public void ReportAPlayerWithAReasonAndAComment()
		{
			using (var game = new Game())
			{
				game.StartInLobby();
				Engine.Input("press LobbyScreenView.OnContactsButtonPressed");
				game.WaitFor<Kiss.UI.Contacts.ContactsScreenView>();
				Settle();
				Engine.Input("press ContactsElementWidget.OnContactButtonPressed");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				game.WaitSent("api/profile/get");
				Settle();
				Engine.Input("press ProfileScreenView.OnComplainButtonPressed");
				game.WaitFor<Kiss.UI.Support.ComplainScreenView>();
				Settle();

				Engine.Input("press ComplainScreenView.OnSendButtonPressed");
				Assert.True(Shows("Please fill in all fields before sending"));
				Assert.False(game.Sent("api/user/complain"));

				UnityEngine.Object.FindObjectOfType<Kiss.UI.Support.ComplainScreenView>().GetComponentInChildren<UnityEngine.UI.Dropdown>().value = 3;
				Engine.Input("type _fieldReason Rude in chat");
				Engine.Input("press ComplainScreenView.OnSendButtonPressed");
				game.WaitSent("api/user/complain");
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/user/complain") && l.Contains("\"userId\":43,\"reason\":3,\"comment\":\"Rude in chat\""));
				Assert.True(Engine.RunUntil(() => Shows("Thank you! Your message has been sent."), 5f));
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
			}
		}

		/// <summary>
		/// The status starts the counter at 2. A message from Boris (44), who has no dialog yet,
		/// adds one, giving 3. A second message from Anna (43), who is already listed, leaves the
		/// count at 3 even though its unreaded_count is 2. Her row now shows Still there? instead
		/// of Hi there.
		/// </summary>
		[Fact]
		public void UnreadCountsStartFromTheStatusAndGrowWithEachNewDialogOnly()
		{
			using (var game = Game.Answering(("status", "{\"total_unreaded_message_count\":2}")).StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnDialogsListButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.DialogsScreenView>();
				game.WaitSent("api/messenger/get_chats");
				Settle();
				Assert.Equal("2", Unread());

				game.server.Push("messenger.receive_message", "{\"message\":{\"message\":{\"time\":1796947300,\"text\":\"Hey\",\"direction\":true},\"sender\":{\"userId\":44,\"firstName\":\"Boris\",\"sex\":1},\"unreaded_count\":1}}");
				Assert.True(Engine.RunUntil(() => Shows("Boris"), 5f));
				Assert.Equal("3", Unread());

				game.server.Push("messenger.receive_message", "{\"message\":{\"message\":{\"time\":1796947400,\"text\":\"Still there?\",\"direction\":true},\"sender\":{\"userId\":43,\"firstName\":\"Anna\",\"sex\":2},\"unreaded_count\":2}}");
				Assert.True(Engine.RunUntil(() => Shows("Still there?"), 5f));
				Assert.Equal("3", Unread());
				Assert.False(Shows("Hi there"));
			}
		}

		/// <summary>
		/// An empty chats answer leaves the list blank, and a pushed message from Boris adds his
		/// row. The RunUntil result is not asserted; the dump check after it does the checking.
		/// </summary>
		[Fact]
		public void AMessageFromANewPersonShowsTheirDialogInAnEmptyDialogsList()
		{
			using (var game = Game.Answering(("api/messenger/get_chats", "{\"result\":[]}")).StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnDialogsListButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.DialogsScreenView>();
				game.WaitSent("api/messenger/get_chats");
				Settle();
				game.server.Push("messenger.receive_message", "{\"message\":{\"message\":{\"time\":1796947300,\"text\":\"Hey\",\"direction\":true},\"sender\":{\"userId\":44,\"firstName\":\"Boris\",\"sex\":1},\"unreaded_count\":1}}");
				Engine.RunUntil(() => Shows("Boris"), 5f);
				Assert.Contains("_userName \"Boris\"", Screen());
			}
		}

		/// <summary>
		/// The first visit caches Anna's dialog, and going back fetches the chats a second time.
		/// The next read_messages answer repeats the cached Hi there and adds Anyone?.
		/// </summary>
		[Fact]
		public void ReopeningADialogAppendsOnlyTheMessagesAfterTheLastCachedOne()
		{
			using (var game = Game.Answering().StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnDialogsListButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.DialogsScreenView>();
				game.WaitSent("api/messenger/get_chats");
				Settle();
				Engine.Input("press DialogElementWidget.OnDialogButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.PersonalDialogScreenView>();
				game.WaitSent("api/messenger/read_messages");
				Settle();
				Engine.Input("press PersonalDialogScreenView.OnBackButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.DialogsScreenView>();
				Assert.True(Engine.RunUntil(() => game.server.log.Count(l => l.StartsWith("HTTP GET api/messenger/get_chats")) == 2, 5f));
				Settle();

				game.Answer("api/messenger/read_messages", "{\"result\":[{\"time\":1796947100,\"text\":\"Hi there\",\"direction\":true},{\"time\":1796947150,\"text\":\"Anyone?\",\"direction\":true}]}");
				Engine.Input("press DialogElementWidget.OnDialogButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.PersonalDialogScreenView>();
				Assert.True(Engine.RunUntil(() => Shows("Anyone?"), 5f));
				// Only messages newer than the cached one are appended. So each text shows once,
				// and the stored dialog holds 1 + 1 = 2 messages rather than 3.
				var texts = UnityEngine.Object.FindObjectOfType<Kiss.UI.UserDialogs.PersonalDialogScreenView>().GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text).ToList();
				Assert.Equal(1, texts.Count(t => t.Contains("Hi there")));
				Assert.Equal(1, texts.Count(t => t.Contains("Anyone?")));
				Assert.Equal(2, UnityEngine.Object.FindObjectOfType<Kiss.Stats.PlayerStats>().dialogs.list.Single().messages.Count);
			}
		}

		/// <summary>
		/// Translation is enabled with English as the target, and the message is tagged ru. The
		/// translate request therefore carries Privet from ru to en, and Hello is then shown.
		/// </summary>
		[Fact]
		public void TranslateAForeignPrivateMessage()
		{
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"translator_enabled\":true,\"translator_lang\":\"en\"}"), ("api/messenger/read_messages", "{\"result\":[{\"time\":1796947100,\"text\":\"Privet\",\"direction\":true,\"lang\":\"ru\"}]}")).StartInLobby())
			{
				Engine.Input("press LobbyScreenView.OnDialogsListButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.DialogsScreenView>();
				game.WaitSent("api/messenger/get_chats");
				Settle();
				Engine.Input("press DialogElementWidget.OnDialogButtonPressed");
				game.WaitFor<Kiss.UI.UserDialogs.PersonalDialogScreenView>();
				game.WaitSent("api/messenger/read_messages");
				Settle();

				Engine.Input("press PersonalDialogScreenView.OnTranslateButtonPressed");
				game.WaitSent("api/translator/translate");
				Assert.Contains(game.server.log, l => l.StartsWith("HTTP POST api/translator/translate") && l.Contains("\"text\":\"Privet\",\"from\":\"ru\",\"to\":\"en\""));
				Assert.True(Engine.RunUntil(() => Shows("Hello"), 5f));
			}
		}
	}
}
