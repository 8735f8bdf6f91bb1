/*
 * Flying item that shows a remote picture: setting url starts a load with argument 0.3, and
 * reading url returns the image's url.
 */
using Kiss.UI.Effects;
using Kiss.Utils;
using UnityEngine;

namespace Kiss.UI.Effects
{
	[RequireComponent(typeof(CanvasGroup))]
	public class RemoteImageFlyingItem : IFlyingItem
	{
		[SerializeField]
		private RemoteRawImage _image;

		public string url
		{
			get
			{
				return this._image.url;
			}
			set
			{
				this._image.Load(value, 0.3f, null, null);
			}
		}
	}
}
