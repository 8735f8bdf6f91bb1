/*
 * Emptiness flag that every notification processor interface inherits.
 */
namespace Kiss.InGameNotification
{
	public interface IEmpty
	{
		bool isEmpty { get; }
	}
}
