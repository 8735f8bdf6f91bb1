/*
 * Contract for types that expose a parameterless OnDeserialized hook.
 */
namespace Kiss
{
	public interface IOnDeserialized
	{
		void OnDeserialized();
	}
}
