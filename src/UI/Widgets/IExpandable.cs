/*
 * Expand and collapse contract, with an enum naming the two actions.
 */
namespace Kiss.UI
{
	public enum ExpandType
	{
		Expand,
		Collapse
	}

	public interface IExpandable
	{
		void Expand();

		void Collapse();
	}
}
