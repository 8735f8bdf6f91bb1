/*
 * Two merge outcomes, error and conflict, numbered 0 and 1.
 */
namespace Kiss.Network
{
	public enum AccountMergeState
	{
		error,
		conflict
	}
}
