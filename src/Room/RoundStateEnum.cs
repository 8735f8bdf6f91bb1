/*
 * Round stages numbered 0 to 5, from Unknown through End in declared order.
 */
namespace Kiss.Room
{
	public enum RoundStateEnum
	{
		Unknown,
		Begin,
		WaitingAnswers,
		Spin,
		WaitingNextRound,
		End
	}
}
