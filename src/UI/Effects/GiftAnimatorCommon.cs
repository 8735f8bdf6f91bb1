/*
 * Default gift flight. It builds the gift image URL, takes a pooled or new RemoteRawImage loading
 * that URL, and flies it from begin to end along the curve mapped from the TransitionType. If end
 * has its own RemoteRawImage, that image fades near arrival and is reloaded with the gift on
 * landing. A WaitCallback holder is continued once that load succeeds or fails. Freed images go
 * back to a last-in-first-out pool under this transform.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using Mellemex.Utils;

using Kiss.Utils;
using Kiss.Config;

namespace Kiss.UI.Effects
{
	[Serializable]
	public class GiftAnimatorCommon : MonoBehaviour, IGiftAnimator
	{
		public float staticImageFadeOffCoef = 0.8f;

		/// <summary>
		/// A TransitionType missing here makes the dictionary lookup throw KeyNotFoundException.
		/// </summary>
		internal Dictionary<TransitionType, string> _animationTypeMap = new Dictionary<TransitionType, string>()
		{
		  { TransitionType.RegularGift, "regular" }
		, { TransitionType.GiftFromShop, "regular" }
		, { TransitionType.GiftFromShopHat, "regular" }
		, { TransitionType.CollectionFromShop, "slow" }
		, { TransitionType.AnimatedKissGift, "animatedKissGift" }
		};

		List<RemoteRawImage> _imagesPool = new List<RemoteRawImage>();

		public virtual bool CheckCurrentAnimator(uint giftId)
		{
			return false;
		}

		public virtual void CreateGiftAnimationElement(uint giftId, Transform container, RectTransform begin, RectTransform end, TransitionType transitionType, Action onMovementCompleted = null, WaitCallback disappearHolder = null, PlayerIcon endIcon = null)
		{
			var imageUrl = string.Empty;
			// With no template, the URL stays empty.
			if (GameConfig.instance.giftUrlTemplate != null)
			{
				imageUrl = GameConfig.instance.giftUrlTemplate.Replace("{giftId}", giftId.ToString());
			}

			var image = CreateGiftImage(imageUrl);
			image.transform.SetParent(container);

			// Keeps the flying image invisible until its texture has loaded.
			Action<float> onMove = (coefficient) =>
			{
				if (image != null && image.gameObject != null)
					image.rawImage.SetAlpha(image.isLoaded ? coefficient : 0);
			};

			// With 0.8, a progress of 0.9 gives 1 - 0.1 / 0.2 = 0.5. This fade is skipped when a
			// disappearHolder is given.
			Action<float> staticImageDisappearAnimation = (moveCoef) =>
			{
				if (moveCoef > staticImageFadeOffCoef && disappearHolder == null && image != null && image.gameObject != null)
				{
					image.rawImage.SetAlpha(1 - (moveCoef - staticImageFadeOffCoef) / (1 - staticImageFadeOffCoef));
				}
			};

			Action onCompleted = onMovementCompleted;

			WaitCallback holder = null;

			RemoteRawImage endImage = end.GetComponent<RemoteRawImage>();

			if (endImage != null)
			{
				staticImageDisappearAnimation = (moveCoef) =>
				{
					if (moveCoef > staticImageFadeOffCoef)
					{
						endImage.rawImage.SetAlpha(1 - (moveCoef - staticImageFadeOffCoef) / (1 - staticImageFadeOffCoef));
					}
				};

				// The holder wraps any disappearHolder as a child and is handed to the animator.
				holder = new WaitCallback();
				int callbackId = holderId++;
				if (disappearHolder != null)
				{
					holder.AddChild(disappearHolder);
				}

				onCompleted = () =>
				{
					var callback = new Action(() =>
					{
						holder.Continue();
						image.rawImage.SetAlpha(0);
					});
					// Success and failure share one callback, so the holder is continued and the
					// flying image hidden in either case.
					endImage.Load(imageUrl, 0, callback, callback);
					if (onMovementCompleted != null)
						onMovementCompleted();
				};

			}
			FlyingItemsAnimator.instance.Animate(_animationTypeMap[transitionType], image.rawImage, begin, end, onMove, FreeGiftImage, staticImageDisappearAnimation, onCompleted, holder);
		}

		public void Reset()
		{
			_imagesPool.Clear();
		}

		internal RemoteRawImage CreateGiftImage(string url)
		{
			RemoteRawImage image = null;
			if (_imagesPool.Count == 0)
			{
				var obj = new GameObject("AnimatedGift", typeof(RectTransform), typeof(RawImage), typeof(RemoteRawImage));
				obj.transform.SetParent(transform, false);
				obj.transform.localScale = new Vector3(1, 1, 1);

				image = obj.GetComponent<RemoteRawImage>();
				image.autoAdjustSize = true;
				image.Load(url);

				image.rawImage.color = new Color(1, 1, 1, 0);
				image.rawImage.raycastTarget = false;
			}
			else
			{
				// Pops from the end of the pool, discarding entries whose objects were destroyed.
				do
				{
					image = _imagesPool.Last();
					_imagesPool.RemoveAt(_imagesPool.Count - 1);
				}
				while (image == null || image.gameObject == null);

				image.gameObject.SetActive(true);
				image.Load(url);
			}
			image.transform.SetAsFirstSibling();

			return image;
		}

		internal void FreeGiftImage(Graphic image)
		{
			// Null or destroyed graphics are logged and not pooled.
			if (image == null || image.gameObject == null)
			{
				Debug.LogError("Gifts animator free object is null!!!");
				return;
			}

			image.gameObject.SetActive(false);
			image.SetAlpha(0);
			image.transform.SetParent(transform);
			_imagesPool.Add(image.GetComponent<RemoteRawImage>());
		}
		static int holderId = 0;
	}
}
