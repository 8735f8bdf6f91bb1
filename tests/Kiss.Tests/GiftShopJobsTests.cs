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
			RoomJobsTests.EnterRoom(game);
			Engine.Input("press PlayerSlot.OnPressed");
		}

		[Fact]
		public void SendAGiftInTheRoomThroughTheShop()
		{
			using (var game = new Game())
			{
				EnterRoomAndSelectAPlayer(game);
				Engine.Input("click _giftButton");
				game.WaitFor<Kiss.UI.Shop.GiftsAndCollectionsShopView>();
				Engine.RunFor(0.5f);
				Screen();
				Engine.Input("press GiftItemView.OnPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/gift/send"), 10));
				Assert.Contains(game.server.log, l => l.Contains("api/gift/send") && l.Contains("\"giftId\":7"));
				Assert.Equal(1490UL, Stats.PlayerStats.readOnly.money);
				Assert.Contains("\"1490\"", Screen());
			}
		}
	
		[Fact]
		public void SendGiftsFromAPlayersProfile()
		{
			using (var game = new Game())
			{
				EnterRoomAndSelectAPlayer(game);
				Engine.Input("click _profileButton");
				game.WaitFor<Kiss.UI.PlayerProfile.ProfileScreenView>();
				Engine.RunFor(0.5f);
				Assert.Contains("_giftsCountText \"0\"", Screen());
				Engine.Input("click _sendGiftButton");
				game.WaitFor<Kiss.UI.Shop.GiftsAndCollectionsShopView>();
				Engine.RunFor(0.5f);
				Engine.Input("press GiftItemView.OnPressed");
				Assert.True(Engine.RunUntil(() => game.Sent("api/gift/send"), 10));
				Assert.Contains(game.server.log, l => l.Contains("api/gift/send") && l.Contains("\"receiverId\":7") && l.Contains("\"giftId\":7"));
				Assert.Equal(1490UL, Stats.PlayerStats.readOnly.money);
				Assert.True(Engine.RunUntil(() => Screen().Contains("_giftsCountText \"1\""), 5));
			}
		}
	}
}
