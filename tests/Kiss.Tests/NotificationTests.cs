/*
 * Drives the running game through in-game notifications for gifts, actions and album stickers, and
 * checks what the screen shows. Each test starts in the lobby with a canned profile reply for user
 * 77. It pushes socket events through game.server, advances engine time with RunFor and RunUntil,
 * and reads the screen dump that Engine.Input("screen") returns. Helpers build the gift event and
 * pull the gift count text out of the visible gift notification, so the timing checks compare that
 * text from step to step.
 */
using System.Collections.Generic;
using System.Linq;
using Kiss.InGameNotification;
using Kiss.Stats;
using Kiss.UI.Effects;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class NotificationTests
	{
		/// <summary>
		/// Registers the profile reply for user 77 before the game starts, so notifications from
		/// that sender can show a name.
		/// </summary>
		private static Game StartWithGiftSender()
		{
			return Game.Answering(("api/profile/get", "{\"userId\":77,\"firstName\":\"Anna\",\"sex\":2}")).StartInLobby();
		}

		private static void PushGifts(Game game, params (int id, int count)[] gifts)
		{
			// Builds one gifts entry per tuple; for (1, 1) and (2, 3) the list holds giftId 1 with
			// count 1 and giftId 2 with count 3.
			string list = string.Join(",", gifts.Select(g => "{\"giftId\":" + g.id + ",\"count\":" + g.count + "}"));
			// Sender is 77 and the single receiver is the local profile's user id, so the gifts
			// are addressed to the local player.
			game.server.Push("room.newMultipleGifts", "{\"senderId\":77,\"receivers\":[{\"receiverId\":" + PlayerStats.readOnly.profile.userId + ",\"gifts\":[" + list + "]}],\"additional\":{\"adminMessages\":[]}}");
		}

		private static string ShownGift()
		{
			var view = Object.FindObjectOfType<GiftNotificationView>();
			// Returns null when the gift view is missing or inactive, which lets callers wait for
			// the notification to hide.
			if (view == null || !view.gameObject.activeInHierarchy)
			{
				return null;
			}
			string line = Engine.Input("screen").Split('\n').FirstOrDefault(l => l.Contains("_infoText"));
			// Takes the text between the first <b> and </b> on the _infoText line; the +3 skips
			// the three characters of <b>, so a line holding <b>3 pc</b> yields "3 pc".
			return line == null ? null : line.Substring(line.IndexOf("<b>") + 3, line.IndexOf("</b>") - line.IndexOf("<b>") - 3);
		}

		[Fact]
		public void GiftShowsForItsTimeWhileTheNextWaitsItsTurnThenTheLastHides()
		{
			using (Game game = StartWithGiftSender())
			{
				PushGifts(game, (1, 1), (2, 3));
				Assert.True(Engine.RunUntil(() => ShownGift() == "1 pc", 10f), "the first gift was not shown");
				Assert.Contains("_name \"Anna\"", Engine.Input("screen"));

				// After 6.5 s the first gift must still be up, and the next must appear within 2 s
				// more, which puts the display time between 6.5 and 8.5 s.
				Engine.RunFor(6.5f);
				Assert.Equal("1 pc", ShownGift());
				Assert.True(Engine.RunUntil(() => ShownGift() == "3 pc", 2f), "the second gift did not follow after the first one's time");

				// The same window applies to the last gift, and after it the view hides instead of
				// showing another.
				Engine.RunFor(6.5f);
				Assert.Equal("3 pc", ShownGift());
				Assert.True(Engine.RunUntil(() => ShownGift() == null, 2f), "the last gift was not hidden after its time");
			}
		}

		[Fact]
		public void AnActionToMeOutsideTheRoomShowsItsSender()
		{
			using (Game game = StartWithGiftSender())
			{
				game.server.Push("actions.got_action", "{\"actionId\":1,\"receiverId\":" + PlayerStats.readOnly.profile.userId + ",\"sender\":{\"userId\":77,\"firstName\":\"Anna\"},\"message\":\"Anna gave you five\"}");
				Assert.True(Engine.RunUntil(() => Engine.Input("screen").Contains("_infoText \"mentioned you in a dialogue\""), 10f), "the action brought no notification");
				Assert.Contains("_name \"Anna\"", Engine.Input("screen"));
			}
		}

		[Fact]
		public void ClosingTheShownGiftLetsTheNextIn()
		{
			using (Game game = StartWithGiftSender())
			{
				PushGifts(game, (1, 1), (2, 3));
				Assert.True(Engine.RunUntil(() => ShownGift() == "1 pc", 10f), "the first gift was not shown");

				Engine.Input("click _giftNotificationView/_closeButton");
				// The 1.5 s limit is far below the display time, so the switch can only come from
				// the close click.
				Assert.True(Engine.RunUntil(() => ShownGift() == "3 pc", 1.5f), "the second gift did not replace the closed one");
			}
		}

		[Fact]
		public void AlbumStickersArrivingOneAfterAnotherFlyInOneSequence()
		{
			string albums = "{\"albums\":{\"name\":\"Summer album\",\"remain_time\":86400,\"actions\":[],\"collections\":[{\"collection_id\":1,\"name\":\"Hearts\",\"stickers\":[{\"id\":11},{\"id\":12},{\"id\":13},{\"id\":14}],\"prizes\":{\"products\":[]}}]}}";
			using (Game game = Game.Answering(("api/SmartOptions/get", albums)).StartInLobby())
			{
				Assert.True(Engine.RunUntil(() => PlayerStats.instance.albums.collections != null, 10f), "the albums were not loaded");
				// Adds a fly target of type albumsSticker so sticker animations have a
				// destination; the template item found next is left out when launches are counted.
				new GameObject("albumsSticker", typeof(RectTransform)).AddComponent<FlyingItemsTarget>().itemsType = "albumsSticker";
				var template = Object.FindObjectOfType<RemoteImageFlyingItem>();
				ulong me = PlayerStats.readOnly.profile.userId;
				// Pushes stickers 11 to 14 from the loaded collection 0.1 s apart, much closer
				// together than the spacing checked below.
				for (int sticker = 11; sticker <= 14; sticker++)
				{
					game.server.Push("sticker_received", "{\"user_id\":" + me + ",\"sticker_id\":" + sticker + "}");
					Engine.RunFor(0.1f);
				}

				var flying = new HashSet<int>();
				var launches = new List<float>();
				Engine.RunUntil(() =>
				{
					// On each frame this collects the active flying items other than the template;
					// ids not present on the previous frame count as new launches, stamped with
					// real time.
					var now = new HashSet<int>(Object.FindObjectsOfType<RemoteImageFlyingItem>().Where(i => i != template && i.gameObject.activeInHierarchy).Select(i => i.GetInstanceID()));
					launches.AddRange(now.Where(id => !flying.Contains(id)).Select(id => Time.realtimeSinceStartup));
					flying = now;
					return launches.Count == 4;
				}, 6f);

				Assert.Equal(4, launches.Count);
				// Pairs each launch with the one before it; every gap must exceed 0.5 s, so the
				// four stickers fly one after another in a single sequence.
				Assert.All(launches.Skip(1).Zip(launches, (next, previous) => next - previous), gap => Assert.True(gap > 0.5f, "the stickers were flushed separately"));
			}
		}
	}
}
