/*
 * Kinds of ad reward; none is the zero default.
 */
namespace Kiss
{
	public enum AdsRewardType
	{
		none,
		chance,
		kick,
		wheelOfFortune
	}
}
