/*
 * Launches one flying gift picture per call and reuses the pictures afterwards.
 * CreateGiftAnimationElement builds the picture URL from the configured template and takes an
 * image from a last-in-first-out pool through CreateGiftImage. It then hands the image to the
 * FlyingItemsAnimator singleton together with alpha callbacks and a completion handler.
 * FreeGiftImage is passed as the return callback, so the animator gives the image back to the
 * pool. When a target image exists, a WaitCallback holder keeps the effect open until that target
 * has loaded the same gift picture.
 */
using System.Collections.Generic;
using System.Linq;
using Kiss.Config;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Effects
{
	[System.Serializable]
	public class GiftAnimatorRandomOffset : MonoBehaviour, IGiftAnimator
	{
		public float staticImageFadeOffCoef;
		public float animationElementSize;

		private List<RemoteRawImage> _imagesPool;

		/// <summary>
		/// Maps each transition to the animation name that FlyingItemsAnimator looks up; a
		/// transition missing from this map makes CreateGiftAnimationElement throw
		/// KeyNotFoundException.
		/// </summary>
		internal Dictionary<TransitionType, string> _animationTypeMap;

		private static int holderId = 0;

		public GiftAnimatorRandomOffset()
		{
			this.staticImageFadeOffCoef = 0.8f;
			this.animationElementSize = 45f;
			this._imagesPool = new List<RemoteRawImage>();
			Dictionary<TransitionType, string> animationTypeMap = new Dictionary<TransitionType, string>();
			animationTypeMap.Add(TransitionType.RegularGift, "randomOffset");
			animationTypeMap.Add(TransitionType.GiftFromShop, "randomOffset");
			animationTypeMap.Add(TransitionType.GiftFromShopHat, "regular");
			animationTypeMap.Add(TransitionType.CollectionFromShop, "randomOffsetCollections");
			animationTypeMap.Add(TransitionType.AnimatedKissGift, "animatedKissGift");
			this._animationTypeMap = animationTypeMap;
		}
		/// <summary>
		/// The answer comes only from the config flag; giftId plays no part.
		/// </summary>
		public virtual bool CheckCurrentAnimator(uint giftId)
		{
			return SingletonMonoBehaviour<GameConfig>.instance.giftCustomAnimateEnabled;
		}
		public virtual void CreateGiftAnimationElement(uint giftId, Transform container, RectTransform begin, RectTransform end, TransitionType transitionType, System.Action onMovementCompleted = null, WaitCallback disappearHolder = null, PlayerIcon endIcon = null)
		{
			string imageUrl = string.Empty;
			if (SingletonMonoBehaviour<GameConfig>.instance.giftUrlTemplate != null)
			{
				// Every {giftId} occurrence in the template becomes the decimal gift id.
				imageUrl = SingletonMonoBehaviour<GameConfig>.instance.giftUrlTemplate.Replace("{giftId}", giftId.ToString());
			}
			RemoteRawImage image = this.CreateGiftImage(imageUrl);
			image.maxSize = this.animationElementSize;
			image.transform.SetParent(container);
			// Keeps the flying image invisible until its picture has loaded, and does nothing once
			// the image object is destroyed.
			System.Action<float> alphaChanger = delegate(float alpha)
			{
				if (image != null && image.gameObject != null)
				{
					image.rawImage.SetAlpha(image.isLoaded ? alpha : 0f);
				}
			};
			// Default fade for the flying image over the last part of the path. With the
			// coefficient 0.8, moveCoef 0.9 gives alpha 1 - 0.1/0.2 = 0.5 and moveCoef 1 gives 0.
			// It is skipped when a disappearHolder is given.
			System.Action<float> staticImageAlphaChanger = delegate(float moveCoef)
			{
				if (moveCoef > this.staticImageFadeOffCoef && disappearHolder == null && image != null && image.gameObject != null)
				{
					image.rawImage.SetAlpha(1f - (moveCoef - this.staticImageFadeOffCoef) / (1f - this.staticImageFadeOffCoef));
				}
			};
			System.Action newCompleteHandler = onMovementCompleted;
			WaitCallback holder = null;
			RemoteRawImage endImage = null;
			RectTransform endPos = null;
			// A player icon's static gift image takes precedence over an image on the end rect;
			// endPos is what the random-offset path aims at.
			if (endIcon != null && endIcon.staticGiftImage != null)
			{
				endImage = endIcon.staticGiftImage;
				endPos = endIcon.GetComponent<RectTransform>();
			}
			else if (end != null)
			{
				endImage = end.GetComponent<RemoteRawImage>();
				endPos = end;
			}
			// With a target image, the fade moves to that image instead, and completion reloads it
			// with this gift's URL. The same callback serves load success and failure, so
			// whichever the load reports continues the holder and hides the flying image.
			if (endImage != null)
			{
				staticImageAlphaChanger = delegate(float moveCoef)
				{
					if (moveCoef > this.staticImageFadeOffCoef)
					{
						endImage.rawImage.SetAlpha(1f - (moveCoef - this.staticImageFadeOffCoef) / (1f - this.staticImageFadeOffCoef));
					}
				};
				holder = new WaitCallback();
				int id = GiftAnimatorRandomOffset.holderId++;
				if (disappearHolder != null)
				{
					// The caller's disappearHolder becomes a child of this holder.
					holder.AddChild(disappearHolder);
				}
				newCompleteHandler = delegate
				{
					System.Action onSuccess2 = delegate
					{
						holder.Continue();
						image.rawImage.SetAlpha(0f);
					};
					endImage.Load(imageUrl, 0f, onSuccess2, onSuccess2);
					if (onMovementCompleted != null)
					{
						onMovementCompleted();
					}
				};
			}
			// Hats fly rect to rect without the random offset, and they fly even when no end
			// position was found.
			if (transitionType == TransitionType.GiftFromShopHat)
			{
				SingletonMonoBehaviour<FlyingItemsAnimator>.instance.Animate(this._animationTypeMap[transitionType], image.rawImage, begin, end, alphaChanger, new System.Action<Graphic>(this.FreeGiftImage), staticImageAlphaChanger, newCompleteHandler, holder);
				return;
			}
			if (endPos == null)
			{
				return;
			}
			// Lands within ±0.4 world units of the target on each axis, so several gifts sent to
			// one target do not stack exactly.
			float randomOffsetX = UnityEngine.Random.Range(-0.4f, 0.4f);
			float randomOffsetY = UnityEngine.Random.Range(-0.4f, 0.4f);
			Vector2 randomY = new Vector3(endPos.position.x + randomOffsetX, endPos.position.y + randomOffsetY);
			SingletonMonoBehaviour<FlyingItemsAnimator>.instance.Animate(this._animationTypeMap[transitionType], image.rawImage, (Vector2)begin.position, randomY, alphaChanger, new System.Action<Graphic>(this.FreeGiftImage), staticImageAlphaChanger, newCompleteHandler, holder);
		}
		/// <summary>
		/// Only forgets the pooled images; their objects stay under this transform.
		/// </summary>
		public void Reset()
		{
			this._imagesPool.Clear();
		}
		/// <summary>
		/// Pops the most recently freed image, skipping entries whose objects were destroyed, or
		/// builds a new one when the pool is empty. Either way the image starts fully transparent
		/// and begins loading url.
		/// </summary>
		internal RemoteRawImage CreateGiftImage(string url)
		{
			RemoteRawImage remoteRawImage;
			if (this._imagesPool.Count == 0)
			{
				GameObject imageObject = new GameObject("AnimatedGift", new System.Type[]
				{
					typeof(RectTransform),
					typeof(RawImage),
					typeof(RemoteRawImage)
				});
				imageObject.transform.SetParent(base.transform, false);
				imageObject.transform.localScale = new Vector3(1f, 1f, 1f);
				remoteRawImage = imageObject.GetComponent<RemoteRawImage>();
				remoteRawImage.autoAdjustSize = true;
				remoteRawImage.Load(url, 0f, null, null);
				remoteRawImage.rawImage.color = new Color(1f, 1f, 1f, 0f);
				// With raycastTarget off, the flying image does not catch clicks.
				remoteRawImage.rawImage.raycastTarget = false;
			}
			else
			{
				do
				{
					remoteRawImage = this._imagesPool.Last<RemoteRawImage>();
					this._imagesPool.RemoveAt(this._imagesPool.Count - 1);
				}
				while (remoteRawImage == null || remoteRawImage.gameObject == null);
				remoteRawImage.gameObject.SetActive(true);
				remoteRawImage.Load(url, 0f, null, null);
				remoteRawImage.rawImage.SetAlpha(0f);
			}
			// As first sibling it draws before, and so beneath, the other children.
			remoteRawImage.transform.SetAsFirstSibling();
			return remoteRawImage;
		}
		/// <summary>
		/// Return callback for FlyingItemsAnimator: it hides the image, reparents it under this
		/// object and pushes it onto the pool for reuse.
		/// </summary>
		internal void FreeGiftImage(Graphic image)
		{
			if (image == null || image.gameObject == null)
			{
				Debug.LogError("Gifts animator free object is null!!!");
				return;
			}
			image.gameObject.SetActive(false);
			image.SetAlpha(0f);
			image.transform.SetParent(base.transform);
			this._imagesPool.Add(image.GetComponent<RemoteRawImage>());
		}
	}
}
