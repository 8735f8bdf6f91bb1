// Stands in for Unity's UnityEngine.Random.
namespace UnityEngine
{
	public static class Random
	{
		/// <summary>
		/// Never returns 1 in this stub, unlike Unity's value, whose range includes 1.
		/// </summary>
		public static float value { get { return (float)System.Random.Shared.NextDouble(); } }

		public static float Range(float minInclusive, float maxInclusive)
		{
			return minInclusive + (maxInclusive - minInclusive) * value;
		}

		public static int Range(int minInclusive, int maxExclusive)
		{
			return maxExclusive > minInclusive ? System.Random.Shared.Next(minInclusive, maxExclusive) : minInclusive;
		}
	}
}
