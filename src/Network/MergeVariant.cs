/*
 * Merge variants; social is the only member and has the value 0.
 */
namespace Kiss.Network
{
	public enum MergeVariant
	{
		social
	}
}
