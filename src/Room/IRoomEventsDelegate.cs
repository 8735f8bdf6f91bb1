/*
 * Callbacks an implementer receives for room events: entering with the players and timeouts,
 * leaving, chat setup and messages, users joining, leaving, being kicked or saved, gifts, each
 * stage of a round, increments to chance and league points, and actions. Seats are passed as int
 * positions.
 */
using System.Collections.Generic;

namespace Kiss.Room
{
	public interface IRoomEventsDelegate
	{
		void OnRoomEnter(List<Player> players, int timeoutChance, int timeoutSpinning, int timeoutAnswer, int timeoutAfterAnswer, int bottleId, bool isResuming);
		void OnRoomExit();
		void OnChatInitialized(List<ChatMessageData> messages);
		void OnUserEnter(int position, Player player);
		void OnUserExit(int position);
		/// <summary>
		/// Kick ids here are int, whereas the gift and action callbacks carry ulong user ids.
		/// </summary>
		void OnUserKick(int senderId, int receiverId);
		void OnUserKickSaved(int position);
		/// <summary>
		/// Receivers arrive as a list, so one call can cover a gift sent to several players.
		/// </summary>
		void OnGiftsReceived(ulong senderId, List<Basic.GiftReceiver> receivers, List<ChatGiftMessageData> adminMessages);
		void OnFreeGiftDeactivated(int position);
		void OnRoundStarted();
		void OnChanceTimeout();
		void OnRoundSpinBottle();
		void OnRoundSpinEnd();
		void OnRoundPlayerAnswered(int position, PlayerAnswer answer);
		void OnRoundAnsweringEnd();
		void OnRoundFinished();
		void OnSpinningUserChanged(int position, Player player);
		void OnSpinnedToUserChanged(int position, Player player);
		void OnUserIncrementChance(int position, int percent);
		void OnUserIncrementLeaguePoints(int position, ulong points);
		void OnNewChatMessage(ChatMessageData message);
		void OnIncorrectChatMessage(ChatMessageData message);
		void OnPlayerEnterQueueToJoinAFriend();
		void OnActionReceived(int actionId, string message, ulong senderId, ulong receiverId);
	}
}
