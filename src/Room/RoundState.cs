/*
 * Tracks the current round phase. Setting roundState clears the lock and stamps the Unix time, and
 * timeOffset reports the time elapsed since that change, or 0 in the tutorial.
 */
using Kiss.Utils;
using System;
using Mellemex.Utils;

namespace Kiss.Room
{
	public class RoundState
	{
		private RoundStateEnum _roundState;
		private UInt64         _changedTime;

		public bool isLocked { get; private set; }
		public Int32 timeOffset { get
			{
				return ReadOnlySingletonMonoBehaviour<RoomState, RoomStateReadOnly>.readOnly.isTutorial ? 0 : (Int32)(Extensions.GetUnixTime() - _changedTime);
			}
		}

		public RoundStateEnum roundState
		{
			get
			{
				return _roundState;
			}

			set
			{
				_roundState = value;
				isLocked = false;

				_changedTime = Extensions.GetUnixTime();
			}
		}

		public void LockState()
		{
			isLocked = true;
		}
	}
}
