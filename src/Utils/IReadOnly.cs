/*
 * Contract for types that receive an object through SetObject.
 */
namespace Kiss.Utils
{
	public interface IReadOnly
	{
		void SetObject(object obj);
	}
}
