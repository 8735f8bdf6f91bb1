/*
 * Queues gift, hat and collection flights and launches them one at a time per queue. The Animate
 * methods append one entry per requested amount, and the Cancel methods drop queued entries before
 * they launch. OnShow clears all three queues and starts a coroutine for each one, which hands the
 * front entry to the GiftAnimator singleton every _giftsDelay seconds. OnShow also hooks the
 * queues' Clear methods to the shop view's onHide. OnHide stops the loops, resets both animator
 * singletons and removes those hooks, so queued entries launch only between OnShow and OnHide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.UI.Effects
{
	public class SimpleGiftAnimator : MonoBehaviour
	{
		/// <summary>
		/// One queued flight; fields that a given Animate method does not set stay null or default.
		/// </summary>
		private class GiftInfo
		{
			public RectTransform beginPlace;

			public RectTransform targetPlace;

			public PlayerIcon targetPlaceIcon;

			public uint giftId;

			public System.Action onMovementCompleted;

			public WaitCallback disappearHolder;

			public TransitionType transitionType;
		}

		/// <summary>
		/// Pause after each launch within one queue; the three queues are paced separately.
		/// </summary>
		[SerializeField]
		private float _giftsDelay = 0.1f;

		private List<SimpleGiftAnimator.GiftInfo> _giftsQueue = new List<SimpleGiftAnimator.GiftInfo>();

		private List<SimpleGiftAnimator.GiftInfo> _hatsQueue = new List<SimpleGiftAnimator.GiftInfo>();

		private List<SimpleGiftAnimator.GiftInfo> _collectionGiftsQueue = new List<SimpleGiftAnimator.GiftInfo>();

		/// <summary>
		/// With amount 3, three identical entries are added, launched 0.1 s apart under the default
		/// delay; with amount 0, none are added.
		/// </summary>
		public void AnimateGift(RectTransform beginPlace, RectTransform targetPlace, uint giftId, uint amount = 1u, System.Action onMovementCompleted = null, PlayerIcon targetPlaceIcon = null)
		{
			for (uint num = 0u; num < amount; num += 1u)
			{
				this._giftsQueue.Add(new SimpleGiftAnimator.GiftInfo
				{
					beginPlace = beginPlace,
					giftId = giftId,
					targetPlace = targetPlace,
					targetPlaceIcon = targetPlaceIcon,
					onMovementCompleted = onMovementCompleted,
					transitionType = TransitionType.GiftFromShop
				});
			}
		}

		public void AnimateHat(RectTransform beginPlace, RectTransform targetPlace, uint giftId, uint amount = 1u, System.Action onMovementCompleted = null, WaitCallback disappearHolder = null)
		{
			for (uint num = 0u; num < amount; num += 1u)
			{
				this._hatsQueue.Add(new SimpleGiftAnimator.GiftInfo
				{
					beginPlace = beginPlace,
					giftId = giftId,
					targetPlace = targetPlace,
					onMovementCompleted = onMovementCompleted,
					disappearHolder = disappearHolder,
					transitionType = TransitionType.GiftFromShopHat
				});
			}
		}

		public void AnimateCollection(RectTransform beginPlace, RectTransform targetPlace, uint giftId, uint amount = 1u)
		{
			for (uint num = 0u; num < amount; num += 1u)
			{
				this._collectionGiftsQueue.Add(new SimpleGiftAnimator.GiftInfo
				{
					beginPlace = beginPlace,
					giftId = giftId,
					targetPlace = targetPlace,
					transitionType = TransitionType.CollectionFromShop
				});
			}
		}

		/// <summary>
		/// Removes up to amount queued entries with this gift id, earliest first; entries already
		/// launched are unaffected. With amount 0, the first removal wraps the unsigned count to
		/// uint.MaxValue, so every match is removed.
		/// </summary>
		public void CancelGiftAnimation(uint giftId, uint amount)
		{
			for (int i = 0; i < this._giftsQueue.Count; i++)
			{
				SimpleGiftAnimator.GiftInfo giftInfo = this._giftsQueue[i];
				if (giftInfo.giftId == giftId)
				{
					this._giftsQueue.RemoveAt(i);
					// Steps back so the entry shifted into slot i is checked too.
					i--;
					amount -= 1u;
					if (amount == 0u)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Same removal as CancelGiftAnimation, applied to the hat queue.
		/// </summary>
		public void CancelHatAnimation(uint giftId, uint amount)
		{
			for (int i = 0; i < this._hatsQueue.Count; i++)
			{
				SimpleGiftAnimator.GiftInfo giftInfo = this._hatsQueue[i];
				if (giftInfo.giftId == giftId)
				{
					this._hatsQueue.RemoveAt(i);
					i--;
					amount -= 1u;
					if (amount == 0u)
					{
						break;
					}
				}
			}
		}

		public void CancelCollectionAnimation(uint giftId, uint amount)
		{
			for (int i = 0; i < this._collectionGiftsQueue.Count; i++)
			{
				SimpleGiftAnimator.GiftInfo giftInfo = this._collectionGiftsQueue[i];
				if (giftInfo.giftId == giftId)
				{
					this._collectionGiftsQueue.RemoveAt(i);
					i--;
					amount -= 1u;
					if (amount == 0u)
					{
						break;
					}
				}
			}
		}

		public void OnShow()
		{
			this._giftsQueue.Clear();
			this._hatsQueue.Clear();
			this._collectionGiftsQueue.Clear();
			// Stopping the old loops first keeps two loops from draining the same queue.
			base.StopAllCoroutines();
			base.StartCoroutine(this.GiftsQueueLoop(this._giftsQueue));
			base.StartCoroutine(this.GiftsQueueLoop(this._hatsQueue));
			base.StartCoroutine(this.GiftsQueueLoop(this._collectionGiftsQueue));
			// Delegates bound to the same list's Clear compare equal, so the matching -= lines in
			// OnHide remove exactly these handlers.
			SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.view.onHide += new System.Action(this._giftsQueue.Clear);
			SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.view.onHide += new System.Action(this._hatsQueue.Clear);
			SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.view.onHide += new System.Action(this._collectionGiftsQueue.Clear);
		}

		public void OnHide()
		{
			base.StopAllCoroutines();
			SingletonMonoBehaviour<FlyingItemsAnimator>.instance.Reset();
			SingletonMonoBehaviour<GiftAnimator>.instance.Reset();
			SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.view.onHide -= new System.Action(this._giftsQueue.Clear);
			SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.view.onHide -= new System.Action(this._hatsQueue.Clear);
			SingletonMonoBehaviour<KissUI>.instance.giftsAndCollectionsShop.view.onHide -= new System.Action(this._collectionGiftsQueue.Clear);
		}

		/// <summary>
		/// Runs until stopped. It waits frame by frame while the queue is empty, then launches the
		/// front entry, removes it and waits _giftsDelay. Because the list object is shared,
		/// Animate and Cancel calls change what the loop sees next.
		/// </summary>
		private IEnumerator GiftsQueueLoop(List<SimpleGiftAnimator.GiftInfo> queue)
		{
			while (true)
			{
				while (queue.Count == 0)
				{
					yield return new WaitForEndOfFrame();
				}
				SingletonMonoBehaviour<GiftAnimator>.instance.CreateGiftAnimationElement(queue[0].giftId, base.transform, queue[0].beginPlace, queue[0].targetPlace, queue[0].transitionType, queue[0].onMovementCompleted, queue[0].disappearHolder, queue[0].targetPlaceIcon);
				queue.RemoveAt(0);
				yield return new UnityEngine.WaitForSeconds(this._giftsDelay);
			}
		}
	}
}
