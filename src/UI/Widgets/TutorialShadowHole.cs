/*
 * Moves its own RectTransform onto a target's position and size; a null target collapses it to
 * zero size.
 */
using UnityEngine;

namespace Kiss.UI
{
	public class TutorialShadowHole : MonoBehaviour
	{
		public void SetRect(RectTransform target)
		{
			RectTransform hole = transform as RectTransform;
			if (target == null)
			{
				hole.sizeDelta = Vector2.zero;
				return;
			}
			hole.position = target.position;
			hole.sizeDelta = target.rect.size;
		}
	}
}
