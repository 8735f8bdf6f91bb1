/*
 * Backs the appear controller's alpha with the ImageEx on the same object, found on first use,
 * changing only the alpha channel of its color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.Utils
{
    [RequireComponent(typeof(UnityEngine.UI.Image))]
    public class ImageAppearController : IAppearController
    {

		protected ImageEx _imageRef;
		protected ImageEx _image
		{
			get
			{
				if (_imageRef == null)
				{
					_imageRef = GetComponent<ImageEx>();
				}

				return _imageRef;
			}

        }

		protected override float _alpha
		{
			get
			{
				return _image.color.a;
			}
			set
			{
				Color c = _image.color;
				c.a = value;
				_image.color = c;
			}
		}
    }
}
