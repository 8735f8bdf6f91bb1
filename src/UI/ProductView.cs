/*
 * Shows a product's count and, when an icon is assigned, loads the image URL that GameConfig gives
 * for the product id and the configured size.
 */
using Kiss;
using Kiss.Basic;
using Kiss.Config;
using Kiss.UI.Common;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class ProductView : MonoBehaviour
	{
		[SerializeField] RemoteRawImage _icon;
		[SerializeField] Text _countText;
		[SerializeField] ProductSize _size = ProductSize.small;

		public virtual void Initialize(ProductBasic product)
		{
			if (_icon != null)
			{
				_icon.Load(SingletonMonoBehaviour<GameConfig>.instance.GetProductImageUrl(product.id, _size));
			}
			_countText.text = product.count.ToString();
		}
	}
}
