/*
 * Flight used only for gift id 336. Instead of a remote image, it flies a random sprite from
 * _spriteCollection336 in a pooled Image. It lands at the end target's world position plus a
 * random offset, always along the "animatedKissGift" curve whatever the TransitionType. As in the
 * common animator, an end RemoteRawImage fades near arrival and is reloaded with the gift URL. A
 * WaitCallback holder is continued when that load finishes.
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
    public class GiftAnimatorMultiKiss : MonoBehaviour, IGiftAnimator
    {
		[SerializeField]
		List<Sprite> _spriteCollection336;
		[SerializeField]
		private float _staticImageFadeOffCoef = 0.8f;

		List<Image> _imagesPool = new List<Image>();

		public bool CheckCurrentAnimator(uint giftId)
		{
			return giftId == 336;
		}

		public void CreateGiftAnimationElement(uint giftId, Transform container, RectTransform begin, RectTransform end, TransitionType transitionType, Action onMovementCompleted = null, WaitCallback disappearHolder = null, PlayerIcon endIcon = null)
		{
			var imageUrl = string.Empty;
			if (GameConfig.instance.giftUrlTemplate != null)
			{
				imageUrl = GameConfig.instance.giftUrlTemplate.Replace("{giftId}", giftId.ToString());
			}

			// The int overload excludes the upper bound, so every sprite can be picked; index 0 is
			// read even when the list is empty.
			int imageIndex = UnityEngine.Random.Range(0, _spriteCollection336.Count);

			var image = CreateGiftImage(_spriteCollection336[imageIndex]);
			image.transform.SetParent(container);

			Action<float> onMove = (coefficient) =>
			{
				image.SetAlpha(coefficient);
			};

			Action<float> staticImageDisappearAnimation = (moveCoef) =>
			{
				if (moveCoef > _staticImageFadeOffCoef && disappearHolder == null)
				{
					image.SetAlpha(1 - (moveCoef - _staticImageFadeOffCoef) / (1 - _staticImageFadeOffCoef));
				}
			};

			Action onCompleted = onMovementCompleted;

			WaitCallback holder = null;

			RemoteRawImage endImage = null;
			RectTransform endTransform = null;

			// An endIcon with a static gift image wins over end, both for the image to refresh and
			// for the landing spot.
			if (endIcon != null && endIcon.staticGiftImage != null)
			{
				endImage = endIcon.staticGiftImage;
				endTransform = endIcon.GetComponent<RectTransform>();
			}
			else if (end != null)
			{
				endImage = end.GetComponent<RemoteRawImage>();
				endTransform = end;
			}

			if (endImage != null)
			{
				staticImageDisappearAnimation = (moveCoef) =>
				{
					if (moveCoef > _staticImageFadeOffCoef)
					{
						endImage.rawImage.SetAlpha(1 - (moveCoef - _staticImageFadeOffCoef) / (1 - _staticImageFadeOffCoef));
					}
				};

				holder = new WaitCallback();
				if (disappearHolder != null)
				{
					holder.AddChild(disappearHolder);
				}

				onCompleted = () =>
				{
					var callback = new Action(() =>
					{
						// Unlike the common animator, this callback does not hide the flying
						// image.
						holder.Continue();
					});
					endImage.Load(imageUrl, 0, callback, callback);

					if (onMovementCompleted != null)
						onMovementCompleted();
				};
			}

			// Without an end transform, nothing flies and no completion callback runs.
			if (endTransform == null)
			{
				return;
			}

			// Each axis gets an independent offset within this many world units, so landings
			// scatter in a square around the target.
			const float landingRadius = 0.4f;

			// Вариативность координат приземления
			float offsetX = UnityEngine.Random.Range(-landingRadius, landingRadius);
			float offsetY = UnityEngine.Random.Range(-landingRadius, landingRadius);

			// The z of the end position is dropped in the conversion to Vector2.
			Vector2 adjustedPosition = new Vector3(endTransform.position.x + offsetX, endTransform.position.y + offsetY);

			// Plain positions are passed, so the landing point is computed once, here.
			FlyingItemsAnimator.instance.Animate("animatedKissGift", image, begin.position, adjustedPosition, onMove,
				FreeGiftImage, staticImageDisappearAnimation, onCompleted, holder);
		}

		public void Reset()
		{
			_imagesPool.Clear();
		}

		private Image CreateGiftImage(Sprite sprite)
		{
			Image image = null;
			if (_imagesPool.Count == 0)
			{
				var obj = new GameObject("AnimatedGift", typeof(RectTransform), typeof(Image));
				obj.transform.SetParent(transform, false);
				obj.transform.localScale = new Vector3(1, 1, 1);

				image = obj.GetComponent<Image>();
				image.sprite = sprite;

				image.color = new Color(1, 1, 1, 0);
				image.raycastTarget = false;
			}
			else
			{
				// Reuses the most recently freed image.
				image = _imagesPool.Last();
				_imagesPool.RemoveAt(_imagesPool.Count - 1);

				image.gameObject.SetActive(true);
				image.sprite = sprite;
			}
			image.transform.SetAsFirstSibling();

			return image;
		}

		/// <summary>
		/// Hides the graphic, makes it transparent, reparents it under this transform and pools it.
		/// </summary>
		private void FreeGiftImage(Graphic image)
		{
			if (image == null)
			{
				Debug.LogError("Gifts animator free object is null!!!");
				return;
			}

			image.gameObject.SetActive(false);
			image.SetAlpha(0);
			image.transform.SetParent(transform);
			_imagesPool.Add(image.GetComponent<Image>());
		}
    }
}
