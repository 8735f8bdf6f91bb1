namespace Kiss.Room
{
	public enum RoundStateEnum
	{
		Unknown,
		Begin,
		Spin,
		WaitingAnswers,
		WaitingNextRound,
		End
	}
}
