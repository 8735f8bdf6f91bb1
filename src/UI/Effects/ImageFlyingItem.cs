/*
 * Flying item whose shown sprite is read and set through a serialized ImageEx reference, with
 * alpha inherited from IFlyingItem.
 */
using Kiss.UI.Effects;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Effects
{
	[RequireComponent(typeof(CanvasGroup))]
	public class ImageFlyingItem : IFlyingItem
	{
		[SerializeField]
		private ImageEx _image;

		public Sprite sprite
		{
			get
			{
				return this._image.sprite;
			}
			set
			{
				this._image.sprite = value;
			}
		}
	}
}
