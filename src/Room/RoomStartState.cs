using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Kiss.Player;

namespace Kiss.Room
{
	/// <summary>
	/// Содержит информацию о комнате при её запросе RoomGetRequest
	/// <see cref="Kiss.Network.RoomGetRequest"/>
	/// </summary>
	public class RoomStartState : IOnDeserialized
	{
		/// <summary>
		/// Filled only by JSON deserialization, since its setters are private.
		/// </summary>
		public class Round
		{
			/// <summary>
			/// Указывает, началась ли игра
			/// </summary>
			[JsonProperty]
			public bool isStarted { get; private set; }
			/// <summary>
			/// Id текущего раунда
			/// </summary>
			[JsonProperty]
			public string roundId { get; private set; }
		}

		public class ChatMessage
		{
			[JsonProperty]
			public string text { get; private set; }
			[JsonProperty]
			public ulong created { get; private set; }
			[JsonProperty]
			public List<UInt64> receivers { get; private set; }
			[JsonProperty]
			public ShortProfile user { get; private set; }
		}

		/// <summary>
		/// The parameterless constructor gives defaults of 7, 3, 7 and 3 for the four timeouts. The
		/// minimum player counts and maxDuration stay 0 unless JSON supplies them.
		/// </summary>
		public class GameSettings
		{
			public GameSettings()
			{
				timeoutChance = 7;
				timeoutSpinning = 3;
				timeoutAnswer = 7;
				timeoutAfterAnswer = 3;
			}

			public GameSettings(int timeoutChance, int timeoutSpinning, int timeoutAnswer, int timeoutAfterAnswer)
			{
				this.timeoutChance = timeoutChance;
				this.timeoutSpinning = timeoutSpinning;
				this.timeoutAnswer = timeoutAnswer;
				this.timeoutAfterAnswer = timeoutAfterAnswer;
			}

			/// <summary>
			/// Таймаут шанса поцелуя в начале раунда
			/// </summary>
			[JsonProperty]
			public int timeoutChance { get; private set; }
			/// <summary>
			/// Таймаут вращения бутылки в начале раунда
			/// </summary>
			[JsonProperty]
			public int timeoutSpinning { get; private set; }
			/// <summary>
			/// Таймаут ответа поцелуя в начале раунда
			/// </summary>
			[JsonProperty]
			public int timeoutAnswer { get; private set; }
			/// <summary>
			/// Таймаут время после нажатия на случайный ответ, после которого
			/// произойдёт случайный ответ для игрока
			/// </summary>
			[JsonProperty]
			public int timeoutAfterAnswer { get; private set; }
			/// <summary>
			/// Минимальное кол-во игроков для начала раунда
			/// </summary>
			[JsonProperty]
			public int minPlayersCountToStartGame { get; private set; }
			/// <summary>
			/// Минимальное кол-во игроков одного пола для начала раунда
			/// </summary>
			[JsonProperty]
			public int minPlayersCountOfOneSexToStartGame { get; private set; }
			/// <summary>
			/// Максимальная продолжительность игры
			/// </summary>
			[JsonProperty]
			public int maxDuration { get; private set; }
		};

		/// <summary>
		/// Id комнаты
		/// </summary>
		[JsonProperty]
		public int roomId { get; private set; }
		/// <summary>
		/// Id бутылки
		/// </summary>
		[JsonProperty]
		public int bottleId { get; private set; }
		/// <summary>
		/// Содержит информацию о текущем раунде
		/// </summary>
		[JsonProperty]
		public Round round { get; private set; }
		/// <summary>
		/// Has no setter other than deserialization and the constructor below.
		/// </summary>
		[JsonProperty]
		public ChatMessage chatMessage { get; private set; }
		[JsonProperty]
		public GameSettings gameSettings { get; private set; }
		/// <summary>
		/// Список игроков в комнате
		/// </summary>
		[JsonProperty]
		public List<Kiss.Player.Profile> players { get; private set; }

		/// <summary>
		/// Used by deserialization. Every member stays null or 0 until JSON fills it.
		/// </summary>
		public RoomStartState()
		{
		}

		/// <summary>
        /// Создаёт RoomStartState с пустыми раундом и сообщением чата
		/// </summary>
        /// <param name="settings">Game settings.</param>
        /// <param name="players">Players in the room.</param>
        public RoomStartState(GameSettings settings, List<Kiss.Player.Profile> players)
        {
			// Round and chat message are empty objects rather than null. Settings and players keep
			// the references that were passed in.
			round = new Round();
            chatMessage = new ChatMessage();
            gameSettings = settings;
            this.players = players;
        }

		#region IOnDeserialized implementation
		/// <summary>
		/// Null entries in the list are skipped, but the players list itself must not be null, or
		/// ForEach throws.
		/// </summary>
		public void OnDeserialized()
		{
			players.ForEach(x=>{
				if(x!=null)
					x.OnDeserialized();
			});
		}

		#endregion
	}
}
