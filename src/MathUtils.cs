/*
 * Computes a signed angle folded into 0 to 360 degrees, and rotates a 2D vector a quarter turn.
 */
using UnityEngine;

namespace Kiss
{
	public static class MathUtils
	{
		public static float AngleBetween360(Vector3 from, Vector3 to)
		{
			// The cross term uses only x and y, while the dot product uses all three components; a
			// negative result is shifted, so -90 becomes 270.
			var sign = Mathf.Atan2(from.x * to.y - from.y * to.x + float.Epsilon, Vector3.Dot(from, to)) * Mathf.Rad2Deg;
			if (sign < 0)
				return 360 + sign;
			return sign;
		}

		public static Vector2 Perpendicular(this Vector2 vector)
		{
			return new Vector2(-vector.y, vector.x);
		}
	}
}
