/*
 * Flies an action icon from one rect to another through FlyingItemsAnimator, reusing pooled
 * ImageEx objects. Animate takes an image from the pool, sets the icon for the action id and makes
 * it fully transparent. It passes SetAlpha as the appear callback, so the icon fades in over the
 * appear phase, and FreeImage as the free callback, which hides the image and returns it to the
 * pool.
 */
using System.Collections.Generic;
using Kiss.ActionLeague;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Effects
{
	public class FlyingActionLeagueEffects : SingletonMonoBehaviour<FlyingActionLeagueEffects>
	{
		[SerializeField]
		private string _curveType = "regular";

		private readonly List<ImageEx> _imagesPool = new List<ImageEx>();

		public void Animate(int actionId, RectTransform begin, RectTransform end)
		{
			// With a missing end point there is nothing to fly between, so no image is taken from
			// the pool.
			if (begin == null || end == null)
			{
				return;
			}
			ImageEx image = GetImage();
			image.sprite = ActionLeagueController.instance.GetActionIcon(actionId);
			image.SetAlpha(0f);
			FlyingItemsAnimator.instance.Animate(_curveType, image, begin, end, image.SetAlpha, FreeImage, null, null);
		}

		private ImageEx GetImage()
		{
			// Destroyed Unity objects compare equal to null, so images destroyed together with
			// their GameObject are dropped before reuse.
			_imagesPool.RemoveAll(x => x == null);
			if (_imagesPool.Count > 0)
			{
				// The pool is used as a stack: the most recently freed image is reused first.
				ImageEx pooled = _imagesPool[_imagesPool.Count - 1];
				_imagesPool.RemoveAt(_imagesPool.Count - 1);
				pooled.gameObject.SetActive(true);
				return pooled;
			}
			var obj = new GameObject("ActionLeagueEffect", typeof(RectTransform), typeof(ImageEx));
			obj.transform.SetParent(transform, false);
			ImageEx image = obj.GetComponent<ImageEx>();
			// The flying icon does not take raycasts, so it never blocks taps on the UI beneath
			// it.
			image.raycastTarget = false;
			return image;
		}

		private void FreeImage(Graphic image)
		{
			image.gameObject.SetActive(false);
			// Only ImageEx objects are handed to the animator from this class, so the cast back
			// matches the pooled type.
			_imagesPool.Add(image as ImageEx);
		}
	}
}
