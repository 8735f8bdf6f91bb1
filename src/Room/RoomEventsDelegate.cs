/*
 * Two reusable implementations of IRoomEventsDelegate. RoomEventsDelegateAdaptor turns a subset of
 * the room callbacks into parameterless C# events and ignores the rest, discarding all arguments,
 * so listeners learn only that a step happened. IRoomEventsDelegateMonoBehaviour gives a Unity
 * component empty virtual versions of every callback, so subclasses override only the ones they
 * need.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Kiss.Room
{
	public class RoomEventsDelegateAdaptor : IRoomEventsDelegate
	{
		/// <summary>
		/// Each event starts with an empty handler, so the On methods can raise it without a null
		/// check even when nobody has subscribed.
		/// </summary>
		public event System.Action RoomEnter = () => { };
		public event System.Action RoomExit = () => { };

		public event System.Action RoundSpinBottle = () => { };
		public event System.Action RoundSpinEnd = () => { };
		public event System.Action RoundStarted = () => { };
		public event System.Action RoundFinished = () => { };
		public event System.Action PlayerAnswered = () => { };
		public event System.Action RoundAnsweringEnd = () => { };
		public event System.Action SpinningUserChanged = () => { };

		/// <summary>
		/// Players, timeouts, bottle id and isResuming are dropped, so RoomEnter fires the same way
		/// for fresh and resumed rooms.
		/// </summary>
		public void OnRoomEnter(List<Player> players, int timeoutChance, int timeoutSpinning, int timeoutAnswer, int timeoutAfterAnswer, int bottleId, bool isResuming = false)
		{
			RoomEnter();
		}

		public void OnRoomExit()
		{
			RoomExit();
		}

		/// <summary>
		/// Callbacks with an empty body, such as chat, user, gift and chance changes, raise no
		/// event.
		/// </summary>
		public void OnChatInitialized(List<ChatMessageData> messages)
		{
		}

		public void OnUserEnter(int position, Player player)
		{
		}

		public void OnUserExit(int position)
		{
		}

		public void OnUserKick(int senderId, int receiverId)
		{
		}

		public void OnUserKickSaved(int position)
		{
		}

		public void OnGiftsReceived(ulong senderId, List<Basic.GiftReceiver> receivers, List<ChatGiftMessageData> adminMessages)
		{
		}

		public void OnFreeGiftDeactivated(int position)
		{
		}

		public void OnRoundStarted()
		{
			RoundStarted();
		}

		public void OnChanceTimeout()
		{
		}

		public void OnRoundSpinBottle()
		{
			RoundSpinBottle();
		}

		public void OnRoundSpinEnd()
		{
			RoundSpinEnd();
		}

		/// <summary>
		/// Position and answer are discarded; subscribers only learn that some player answered.
		/// </summary>
		public void OnRoundPlayerAnswered(int position, Kiss.Room.PlayerAnswer answer)
		{
			PlayerAnswered();
		}

		public void OnRoundAnsweringEnd()
		{
			RoundAnsweringEnd();
		}

		public void OnRoundFinished()
		{
			RoundFinished();
		}

		/// <summary>
		/// Only the spinning-user change raises an event; OnSpinnedToUserChanged below stays empty.
		/// </summary>
		public void OnSpinningUserChanged(int position, Player player)
		{
			SpinningUserChanged();
		}

		public void OnSpinnedToUserChanged(int position, Player player)
		{
		}

		public void OnUserIncrementChance(int position, int percent)
		{
		}

		public void OnUserIncrementLeaguePoints(int position, ulong points)
		{
		}

		public void OnNewChatMessage(ChatMessageData message)
		{
		}

		public void OnIncorrectChatMessage(ChatMessageData message)
		{
		}

		public void OnPlayerEnterQueueToJoinAFriend()
		{
		}

		public void OnActionReceived(int actionId, string message, ulong senderId, ulong receiverId)
		{
		}
	}

	/// <summary>
	/// Because the methods are virtual, subclasses can override them; a component that overrides
	/// none receives every callback and does nothing.
	/// </summary>
	public class IRoomEventsDelegateMonoBehaviour : MonoBehaviour, IRoomEventsDelegate
	{
		/// <summary>
		/// Unlike the adaptor, this method gives isResuming no default, so direct calls through
		/// this class type must pass it.
		/// </summary>
		public virtual void OnRoomEnter(List<Player> players, int timeoutChance, int timeoutSpinning, int timeoutAnswer, int timeoutAfterAnswer, int bottleId, bool isResuming)
		{
		}

		public virtual void OnRoomExit()
		{
		}

		public virtual void OnChatInitialized(List<ChatMessageData> messages)
		{
		}

		public virtual void OnUserEnter(int position, Player player)
		{
		}

		public virtual void OnUserExit(int position)
		{
		}

		public virtual void OnUserKick(int senderId, int receiverId)
		{
		}

		public virtual void OnUserKickSaved(int position)
		{
		}

		public virtual void OnGiftsReceived(ulong senderId, List<Basic.GiftReceiver> receivers, List<ChatGiftMessageData> adminMessages)
		{
		}

		public virtual void OnFreeGiftDeactivated(int position)
		{
		}

		public virtual void OnRoundStarted()
		{
		}

		public virtual void OnChanceTimeout()
		{
		}

		public virtual void OnRoundSpinBottle()
		{
		}

		public virtual void OnRoundSpinEnd()
		{
		}

		public virtual void OnRoundPlayerAnswered(int position, Kiss.Room.PlayerAnswer answer)
		{
		}

		public virtual void OnRoundAnsweringEnd()
		{
		}

		public virtual void OnRoundFinished()
		{
		}

		public virtual void OnSpinningUserChanged(int position, Player player)
		{
		}

		public virtual void OnSpinnedToUserChanged(int position, Player player)
		{
		}

		public virtual void OnUserIncrementChance(int position, int percent)
		{
		}

		public virtual void OnUserIncrementLeaguePoints(int position, ulong points)
		{
		}

		public virtual void OnNewChatMessage(ChatMessageData message)
		{
		}

		public virtual void OnIncorrectChatMessage(ChatMessageData message)
		{
		}

		public virtual void OnPlayerEnterQueueToJoinAFriend()
		{
		}

		public virtual void OnActionReceived(int actionId, string message, ulong senderId, ulong receiverId)
		{
		}
	}
}
