/*
 * Base class for room controllers. Each coroutine ends at once without yielding a value and each
 * event handler does nothing, so a subclass overrides only the operations and server events it
 * supports. The room state passed to SetupDependencies is kept in the protected _roomState field
 * for subclasses.
 */
using System.Collections;
using System.Collections.Generic;
using Kiss.Basic;
using Kiss.Network.Events;
using Mellemex.Utils;
using Kiss.ActionItems;

namespace Kiss.Room
{
	public class IRoomController
	{
		/// <summary>
		/// Null until SetupDependencies is called.
		/// </summary>
		protected RoomState _roomState;

		public void SetupDependencies(RoomState roomState)
		{
			_roomState = roomState;
		}
		/// <summary>
		/// Each base coroutine finishes without yielding anything, so callers waiting on one that
		/// is not overridden continue straight away; the ProgressState argument is left untouched.
		/// </summary>
		public virtual IEnumerator InitializeRoom(ProgressState state) { yield break; }
		public virtual IEnumerator ReloadCurrentRoom(ProgressState state) { yield break; }
		public virtual IEnumerator SearchRoom(ProgressState state) { yield break; }
		public virtual IEnumerator ChangeRoom(bool isForeign, ProgressState state) { yield break; }
		public virtual IEnumerator JoinFriend(ulong friendId, ProgressState state) { yield break; }
		public virtual IEnumerator RemoveFromQueue(ProgressState state) { yield break; }
		public virtual IEnumerator ExitRoom(bool now, ProgressState state) { yield break; }
		public virtual IEnumerator SendChat(string message, List<ulong> receivers) { yield break; }
		public virtual IEnumerator InitializeChat(ProgressState state) { yield break; }
		public virtual IEnumerator IncrementChance(ProgressState state) { yield break; }
		/// <summary>
		/// KickUser and KickSaveUser each exist as a coroutine taking a ProgressState and as a void
		/// overload; overriding one form leaves the other a no-op.
		/// </summary>
		public virtual IEnumerator KickUser(ProgressState state, ulong userId) { yield break; }
		public virtual IEnumerator KickSaveUser(ProgressState state, ulong userId) { yield break; }

		public virtual void ResumeRoom() {}
		public virtual void AnswerMePlayer(PlayerAnswer answer) {}
		public virtual void KickUser(ulong userId) {}
		public virtual void KickSaveUser(ulong userId) {}
		
		/// <summary>
		/// Handlers for server room events, one per event data type; the base versions ignore their
		/// argument.
		/// </summary>
		public virtual void OnRoomChanged(RoomChanged data) {}
        public virtual void OnUserEnter(RoomUserEnter data) {}
        public virtual void OnUserExit(RoomUserExit data) {}
		public virtual void OnPlayerKicked(KickKicked data) {}
        public virtual void OnPlayerKickSaved(KickSaved data) {}
        public virtual void OnGiftsReceived(GiftsReceived data) {}
        public virtual void OnPlayerInventoryActivated(InventoryActivated data) {}
        public virtual void OnPlayerInventoryDeactivated(InventoryDeactivated data) {}
        public virtual void OnFreeGiftDeactivated(FreeGiftDeactivated data) {}
        public virtual void OnJoinFriendQueueExit(QueueExit data) {}
        public virtual void OnVipKissLimitReached(VipKissLimit data) {}
        public virtual void OnRoundStarted(RoomStarted data) {}
        public virtual void OnRoundSpinned(RoomSpinned data) {}
        public virtual void OnPlayerAnswered(RoomAnswered data) {}
        public virtual void OnPlayerIncrementChance(RoomIncrementChance data) {}
        public virtual void OnPlayerUpdateLeaguePoints(RoomUpdateLeaguePoints data) {}
        public virtual void OnPlayerUpdateContestPoints(Network.ContestPoints data) {}
		public virtual void OnGiftsSent(ulong userId, List<GiftPack> gifts) {}
        public virtual void OnChatMessage(ChatNew data) {}
        public virtual void OnActionReceived(ActionReceived data) { }
	}
}
