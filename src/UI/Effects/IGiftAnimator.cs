/*
 * Contract for gift animators: create an element that flies a gift between two rects with a given
 * transition, tell whether this animator handles a gift id, and reset.
 */
using System;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Effects
{
	public interface IGiftAnimator
	{
		void CreateGiftAnimationElement(uint giftId, Transform container, RectTransform begin, RectTransform end, TransitionType transitionType, Action onMovementCompleted = null, WaitCallback disappearHolder = null, PlayerIcon endIcon = null);

		bool CheckCurrentAnimator(uint giftId);

		void Reset();
	}
}
