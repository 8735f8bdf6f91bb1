/*
 * Tests rules for state taken from server answers. The smart etag cache fills in fields the server
 * left out and survives a new connection. Store prices are trimmed, an envelope's status block
 * updates the player stats and ends VIP at its finish time, and the options answer fills the game
 * config. Helpers build the settings and components by hand, send an options request and wait for
 * the cache files or the server log to settle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kiss.Config;
using Kiss.Network;
using Kiss.Player;
using Kiss.Stats;
using Kiss.Statistics;
using Mellemex.Utils;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class StateRulesTests
	{
		private static void BuildServerSettings(string serverUrl)
		{
			var settingsObject = new GameObject("BackendConnectionSettings");
			// The object stays inactive while serversSettings is filled, because Unity delays the
			// component's Awake until activation and the list must be in place by then.
			settingsObject.SetActive(false);
			var settings = settingsObject.AddComponent<BackendConnectionSettings>();
			settings.serversSettings = new List<BackendConnectionSettings.ServerSettings> { new BackendConnectionSettings.ServerSettings { name = "Product", serverUrl = serverUrl } };
			settingsObject.SetActive(true);
			new GameObject("PerformanceStatistics").AddComponent<PerformanceStatistics>();
			new GameObject("PlayerStats").AddComponent<PlayerStats>();
		}

		private static BackendConnection Connect()
		{
			var connection = new GameObject("BackendConnection").AddComponent<BackendConnection>();
			// The connection is given the PlayerStats built in BuildServerSettings, so
			// BuildServerSettings must run first.
			connection.SetupDependencies(UnityEngine.Object.FindObjectOfType<PlayerStats>());
			return connection;
		}

		private static OptionsGetResponse RequestOptions(BackendConnection connection)
		{
			var state = new ProgressWithResultState<OptionsGetResponse>();
			World.Run(connection.SendServerRequestAsync<OptionsGetRequest, OptionsGetResponse>(state, new OptionsGetRequest()));
			Assert.True(state.isSuccess, state.error);
			return state.result;
		}

		private static void WaitForCache(string tag)
		{
			string folder = Path.Combine(Application.persistentDataPath, "backendCache");
			string library = Path.Combine(folder, "library");
			// Waits up to five seconds until the library file mentions the tag and the folder
			// holds exactly five files, then 0.2 s more so the writes can finish.
			Assert.True(Engine.RunUntil(() => File.Exists(library) && File.ReadAllText(library).Contains(tag) && Directory.GetFiles(folder).Length == 5, 5f), "the cache was not written");
			Engine.RunFor(0.2f);
		}

		[Fact]
		public void SmartTagCacheFillsInTheFieldsOfAnUnchangedTagThatTheServerOmitted()
		{
			World.Fresh();
			var sentTags = new List<string>();
			// Each queued answer pairs the smartetag header to send back with the response body;
			// one is dequeued per request.
			var answers = new Queue<(string tags, string response)>();
			answers.Enqueue(("a0|a1|a2|a3", "{\"giftUrlTemplate\":\"http://gifts/{id}.png\",\"translator_lang\":\"ru\"}"));
			answers.Enqueue(("a0|a1|b2|a3", "{\"translator_lang\":\"en\"}"));
			answers.Enqueue(("a0|a1|b2|a3", "{}"));
			using (var server = new Loopback((context, body) =>
			{
				// The request's tag is recorded, and it is null on the first request because
				// nothing is cached yet.
				sentTags.Add(context.Request.Headers["smartetag"]);
				var answer = answers.Dequeue();
				context.Response.AddHeader("smartetag", answer.tags);
				return (200, "{\"response\":" + answer.response + ",\"status\":{\"money\":10}}");
			}))
			{

				BuildServerSettings(server.url);
				BackendConnection connection = Connect();
				Assert.Equal("http://gifts/{id}.png", RequestOptions(connection).giftUrlTemplate);
				WaitForCache("a2");

				// The second answer changes one segment of the tag and sends only translator_lang,
				// yet giftUrlTemplate must still come from the cache.
				OptionsGetResponse second = RequestOptions(connection);
				Assert.Equal("http://gifts/{id}.png", second.giftUrlTemplate);
				Assert.Equal("en", second.translatorLang);
				WaitForCache("b2");

				// A new connection must send the last saved tag and fill the empty third answer
				// entirely from the cache on disk.
				UnityEngine.Object.Destroy(connection.gameObject);
				OptionsGetResponse afterRestart = RequestOptions(Connect());
				Assert.Equal("http://gifts/{id}.png", afterRestart.giftUrlTemplate);
				Assert.Equal("en", afterRestart.translatorLang);
				// The tags sent are null, then the first answer's tag, then the second's.
				Assert.Equal(new string[] { null, "a0|a1|a2|a3", "a0|a1|b2|a3" }, sentTags);
			}
		}

		private static void Settle(Game game)
		{
			// Starting at -1 makes the loop run at least once; it then steps one second at a time
			// until the server log stops growing.
			int count = -1;
			while (count != game.server.log.Count)
			{
				count = game.server.log.Count;
				Engine.RunFor(1f);
			}
		}

		/// <summary>
		/// "1 500,00 ₽" drops ",00" and "$10.50" keeps "$10.5", while the zeros in "0" and "$1,500"
		/// stay.
		/// </summary>
		[Theory]
		[InlineData("150 ₽", "150 ₽")]
		[InlineData("0", "0")]
		[InlineData("$1,500", "$1,500")]
		[InlineData("1 500,00 ₽", "1 500 ₽")]
		[InlineData("$10.50", "$10.5")]
		public void BankPriceLosesOnlyTheZerosAfterItsDecimalSeparator(string storePrice, string shown)
		{
			Assert.Equal(shown, Kiss.Utils.Extensions.TruncatePrice(storePrice));
		}

		[Fact]
		public void EnvelopeStatusSetsMoneyRoomAndVipUntilTheVipEnds()
		{
			using (Game game = Game.Answering().StartInLobby())
			{
				Settle(game);
				PlayerStatsReadOnly stats = PlayerStats.readOnly;
				Assert.Equal(RoomStatus.Meta, stats.state);
				// VIP ends two seconds from now, inside the five-second wait at the end.
				ulong vipEnd = Kiss.Utils.Extensions.GetUnixTime() + 2;
				// The status is set on the server's answers, and a profile request then brings an
				// envelope that carries it.
				game.Answer("status", "{\"money\":2750,\"roomId\":7,\"state\":\"ROOM_STATUS_NONE\",\"vip\":true,\"vip_finish_time\":" + vipEnd + "}");

				var state = new ProgressWithResultState<Profile>();
				World.Run(game.root.GetComponent<BackendConnection>().SendServerRequestAsync<ProfileGetRequest, Profile>(state, new ProfileGetRequest { userId = 2 }));

				Assert.Equal(2750UL, stats.money);
				Assert.Contains("\"2750\"", Engine.Input("screen"));
				Assert.Equal(7, stats.roomId);
				Assert.Equal(RoomStatus.ROOM_STATUS_NONE, stats.state);
				Assert.True(stats.isVip);
				Assert.Equal(vipEnd, stats.vipFinishTime);
				Assert.True(Engine.RunUntil(() => !stats.isVip, 5f), "VIP did not end at its finish time");
			}
		}

		[Fact]
		public void OptionsAnswerLoadsWheelInKeyOrderModulesWithTheirConfigAndNewbieGiftsBySender()
		{
			// The wheel keys arrive as "2" before "1" but must load as ids 10 then 20. The
			// disabled mentors module must leave its config null. In newbieGifts the outer pairs
			// are from female, then from male, and the inner pairs are to female, then to male.
			string options = "{\"wheelConfig\":{\"2\":{\"id\":20,\"count\":5},\"1\":{\"id\":10,\"count\":1}},"
				+ "\"modules\":[{\"type\":\"ads\",\"enabled\":true,\"parameters\":{\"novice_timeout\":600}},{\"type\":\"mentors\",\"enabled\":false,\"parameters\":{}}],"
				+ "\"newbieGifts\":[[[1],[2]],[[3],[4]]]}";
			using (Game game = Game.Answering(("api/SmartOptions/get", options)).StartInLobby())
			{
				GameConfig config = GameConfig.instance;
				Assert.Equal(new[] { 10, 20 }, config.wheelConfig.Select(s => s.id));
				Assert.True(config.adsEnabled);
				Assert.Equal(600UL, config.adsConfig.noviceTimeout);
				Assert.False(config.mentorsEnabled);
				Assert.Null(config.mentorsConfig);
				Assert.Equal(new uint[] { 1 }, config.newbieGifts.fromFemale.toFemale);
				Assert.Equal(new uint[] { 2 }, config.newbieGifts.fromFemale.toMale);
				Assert.Equal(new uint[] { 3 }, config.newbieGifts.fromMale.toFemale);
				Assert.Equal(new uint[] { 4 }, config.newbieGifts.fromMale.toMale);
				// No SKUs are sent in these options, so the list must be empty.
				Assert.Empty(config.purchasesSkus);
			}
		}
	}
}
