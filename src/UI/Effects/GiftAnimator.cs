/*
 * Routes each gift flight to one of the animator components on this GameObject. The first custom
 * animator whose CheckCurrentAnimator accepts the gift id handles it; otherwise GiftAnimatorCommon
 * does. Reset is forwarded to all of them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Mellemex.Utils;

namespace Kiss.UI.Effects
{
	public class GiftAnimator : SingletonMonoBehaviour<GiftAnimator>, IGiftAnimator
	{
		private IGiftAnimator _giftAnimatorCommon;
		private List<IGiftAnimator> _customGiftAnimators;

		private void Awake()
		{
			_giftAnimatorCommon = GetComponent<GiftAnimatorCommon>();
			// Custom animators are checked in list order.
			_customGiftAnimators = new List<IGiftAnimator>() { GetComponent<GiftAnimatorMultiKiss>(), GetComponent<GiftAnimatorRandomOffset>() };
		}

		public void CreateGiftAnimationElement(uint giftId, Transform container, RectTransform begin, RectTransform end, TransitionType transitionType, Action onMovementCompleted = null, WaitCallback disappearHolder = null, PlayerIcon endIcon = null)
		{
			IGiftAnimator giftAnimator = _giftAnimatorCommon;

			foreach (IGiftAnimator customGiftAnimator in _customGiftAnimators)
			{
				if (customGiftAnimator.CheckCurrentAnimator(giftId))
				{
					giftAnimator = customGiftAnimator;
					break;
				}
			}
			giftAnimator.CreateGiftAnimationElement(giftId, container, begin, end, transitionType, onMovementCompleted, disappearHolder, endIcon);
		}

		public bool CheckCurrentAnimator(uint giftId)
		{
			// As the dispatcher, it never claims a gift itself.
			return false;
		}

		public void Reset()
		{
			_giftAnimatorCommon.Reset();
			_customGiftAnimators.ForEach(x => x.Reset());
		}
	}
}
