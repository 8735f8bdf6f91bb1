/*
 * End-to-end tests of sending gifts from the room, from a player's profile and to the whole room.
 * Each test prepares server answers with Game.Answering, drives the UI through text commands given
 * to Engine.Input, and checks both the screen dump and the requests in the server log. Screen
 * copies each dump into the test output, so a failing step leaves the screen it saw in the log.
 */
using System.Linq;
using Kiss.Room;
using Kiss.UI;
using Kiss.UI.Room;
using UnityStandIn;
using Xunit;
using Xunit.Abstractions;

namespace Kiss.Tests
{
	public class GiftShopJobsTests
	{
		private readonly ITestOutputHelper _out;

		public GiftShopJobsTests(ITestOutputHelper output)
		{
			_out = output;
		}

		private string Screen()
		{
			string screen = Engine.Input("screen");
			_out.WriteLine(screen);
			return screen;
		}

		private static void EnterRoomAndSelectAPlayer(Game game)
		{
			// Room entry comes from RoomJobsTests; pressing a player slot afterwards gives the
			// gift buttons a chosen receiver.
			RoomJobsTests.EnterRoom(game);
			Engine.Input("press PlayerSlot.OnPressed");
		}

		[Fact]
		public void SendAGiftInTheRoomThroughTheShopAndPreviewTheCollections()
		{
			// Gift 7 is part of both collections, and collection 21's reward, id "21" of type
			// frames, matches the action-frame item declared in the options below. That match is
			// what the preview in the collections tab plays.
			string collections = "[{\"group_id\":1,\"name\":\"Frames\",\"collections\":[{\"collection_id\":21,\"name\":\"Sparks\",\"reward\":{\"id\":\"21\",\"type\":\"frames\",\"rarity\":1},\"gifts\":[{\"gift_id\":7,\"count\":3}]},"
				+ "{\"collection_id\":22,\"name\":\"Crowns\",\"reward\":{\"id\":\"22\",\"type\":\"hats\",\"rarity\":2},\"gifts\":[{\"gift_id\":7,\"count\":3}]}]}]";
			// The same group list appears twice in giftCollections. The room has two real players
			// plus ten null entries, twelve slots in all.
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"giftCollections\":[" + collections + "," + collections + "],\"unique_animation_items_enabled\":true,"
				+ "\"unique_animation_items\":[{\"name\":\"Action frames\",\"type\":\"frames\",\"actions_images\":\"\",\"items\":[{\"id\":\"21\",\"type\":\"frames\",\"action_id\":1,\"action_cost\":5}]}]}"),
				("api/room/get", "{\"players\":[{\"userId\":7,\"firstName\":\"Anna\",\"sex\":2,\"age\":24,\"collections\":[]},{\"userId\":42,\"firstName\":\"Local User\",\"sex\":1,\"age\":25,\"collections\":[]}"
				+ string.Concat(Enumerable.Repeat(",null", 10)) + "]}"), ("api/me/get", "{\"collections\":[]}")))
			{
				EnterRoomAndSelectAPlayer(game);
				// A server push of a received gift; its admin message text must reach the screen
				// before the shop is opened.
				game.server.Push("room.newMultipleGifts", "{\"senderId\":7,\"receivers\":[{\"receiverId\":42,\"gifts\":[{\"giftId\":7,\"count\":1}]}],\"additional\":{\"adminMessages\":[{\"count\":1,\"giftId\":7,\"text\":\"Anna gave you a rose\"}]}}");
				Assert.True(Engine.RunUntil(() => Screen().Contains("_text \"Anna gave you a rose\""), 5));
				Engine.Input("click _giftButton");
				game.WaitFor<Kiss.UI.Shop.GiftsAndCollectionsShopView>();
				Engine.RunFor(0.5f);
				Screen();
				Engine.Input("press GiftItemView.OnPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/gift/send"), 10));
				Assert.Contains(game.server.log, l => l.Contains("api/gift/send") && l.Contains("\"giftId\":7"));
				// The balance is checked both in player stats and in the quoted money text on
				// screen.
				Assert.Equal(1490UL, Stats.PlayerStats.readOnly.money);
				Assert.Contains("\"1490\"", Screen());

				// A long press opens the choice of larger amounts. One button must read "25
				// gifts", and the button in the second slot must send a request with a count of
				// 10.
				Engine.Input("press GiftItemView.OnLongPressed");
				Assert.Contains("_buyButtonTxt \"25 gifts\"", Screen());
				Engine.Input("click NGiftsSlot2/_buyButton");
				Assert.True(Engine.RunUntil(() => game.Sent("api/gift/send", "\"count\":10"), 10));

				Engine.Input("click _collectionsTab");
				Engine.RunFor(0.5f);
				Engine.Input("press CollectionActionItemView.PlayPreview");
				game.WaitFor<Kiss.UI.Dialogs.PreviewActionFrameDialogView>(5f);

				Engine.Input("key Escape");
				// Escape closes the action-frame preview first. Engine.Input answers with text
				// starting with "pressed" only when it found and pressed the target.
				Assert.StartsWith("pressed", Engine.Input("press CollectionItemView.OnPreviewPressed"));
				Assert.True(Engine.RunUntil(() => UnityEngine.Object.FindObjectOfType<Kiss.UI.Shop.CollectionItemPreview>().isVisible, 5f));
				// Anna's name is on screen while the collection preview is visible.
				Assert.Contains("\"Anna\"", Screen());
			}
		}
	
		[Fact]
		public void SendGiftsFromAPlayersProfile()
		{
			// The second group list is empty, and no room answer is given, so the room comes from
			// the copied server data.
			using (var game = Game.Answering(("api/SmartOptions/get", "{\"giftCollections\":[[{\"group_id\":1,\"name\":\"Frames\",\"collections\":[{\"collection_id\":21,\"name\":\"Sparks\",\"reward\":{\"id\":\"21\",\"type\":\"frames\",\"rarity\":1},\"gifts\":[{\"gift_id\":7,\"count\":3}]}]}],[]],\"unique_animation_items_enabled\":true}")))
			{
				EnterRoomAndSelectAPlayer(game);
				Engine.Input("click _profileButton");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				Engine.RunFor(0.5f);
				// The profile's gift counter starts at 0 and must reach 1 after the send, shown by
				// the wait below.
				Assert.Contains("_giftsCountText \"0\"", Screen());
				Engine.Input("click _sendGiftButton");
				game.WaitFor<Kiss.UI.Shop.GiftsAndCollectionsShopView>();
				Engine.RunFor(0.5f);
				Engine.Input("press GiftItemView.OnPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/gift/send"), 10));
				// The request must name player 7 as receiver, the player chosen by
				// EnterRoomAndSelectAPlayer.
				Assert.Contains(game.server.log, l => l.Contains("api/gift/send") && l.Contains("\"receiverId\":7") && l.Contains("\"giftId\":7"));
				Assert.Equal(1490UL, Stats.PlayerStats.readOnly.money);
				Assert.True(Engine.RunUntil(() => Screen().Contains("_giftsCountText \"1\""), 5));
				Engine.Input("click _collectionsTab");
				Engine.RunFor(0.5f);
				Assert.Contains("_nameCaption \"Sparks\"", Screen());
			}
		}

		[Fact]
		public void SendAGiftToEveryoneInTheRoomRightAfterAGiftToOnePlayer()
		{
			// The room has Anna (7), the local user (42) and Boris (8), plus nine null slots.
			using (var game = Game.Answering(("api/room/get", "{\"players\":[{\"userId\":7,\"firstName\":\"Anna\",\"sex\":2,\"age\":24,\"collections\":[]},{\"userId\":42,\"firstName\":\"Local User\",\"sex\":1,\"age\":25,\"collections\":[]},"
				+ "{\"userId\":8,\"firstName\":\"Boris\",\"sex\":1,\"age\":30,\"collections\":[]}" + string.Concat(Enumerable.Repeat(",null", 9)) + "]}")))
			{
				EnterRoomAndSelectAPlayer(game);
				Engine.Input("GiftsPool1");
				Engine.Input("click _giftButton");
				game.WaitFor<Kiss.UI.Shop.GiftsAndCollectionsShopView>();
				Engine.RunFor(0.5f);
				Engine.Input("press GiftItemView.OnPressed");
				// Two single gifts go to the chosen player. OnMultipleGiftsPressed then switches
				// the shop to the whole room, and the next press sends to everyone.
				Engine.Input("press GiftItemView.OnPressed");
				Engine.Input("press RoomScreenView.OnMultipleGiftsPressed");
				Engine.Input("press GiftItemView.OnPressed");
				Assert.Equal(1460UL, Stats.PlayerStats.readOnly.money);
				// The send to everyone must go out right after the single sends; a request whose
				// receiver object begins with Boris's id 8 shows that it did.
				Assert.True(Engine.RunUntil(() => game.Sent("api/gift/send", "{\"receiverId\":8,"), 10));
			}
		}
	}
}
