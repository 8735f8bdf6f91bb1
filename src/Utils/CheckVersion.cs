namespace Kiss.Utils
{
	public static class CheckVersion
	{
		public static class TeamLeague
		{
		}
	}
}
