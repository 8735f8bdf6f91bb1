/*
 * A ranking row: rank, count and the player's short profile.
 */
using System;

namespace Kiss.Player
{
	[Serializable]
	public class Place
	{
		public int rank;
		public int count;
		public ShortProfile user;
		public Place() {}
	}
}
