/*
 * Room states: ROOM_STATUS_NONE is 0 and Meta is 1.
 */
namespace Kiss.Player
{
	public enum RoomStatus
	{
		ROOM_STATUS_NONE,
		Meta
	}
}
