/*
 * Effect kinds for entering a room, leaving it, and moving to its center.
 */
namespace Kiss.Effects
{
	public enum EffectType
	{
		RoomEnter,
		RoomExit,
		MoveToCenter
	}
}
