/*
 * Shows one offer product: its count with an optional prefix, its previous count, and the same
 * resolution-specific icon in both image slots. Any unassigned field is skipped.
 */
using Kiss.Config;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI
{
	public class NiceProductView : MonoBehaviour
	{
		[SerializeField] private Text _amountText;
		[SerializeField] private Text _prevAmountText;
		[SerializeField] private RemoteRawImage image;
		[SerializeField] private RemoteRawImage _prevImage;
		[SerializeField] private string _prefix = string.Empty;

		public void Initialize(NiceOffersConfig.NiceProduct product)
		{
			if (_amountText != null)
			{
				_amountText.text = _prefix + product.count.ToString();
			}

			if (_prevAmountText != null)
			{
				_prevAmountText.text = product.prevCount.ToString();
			}

			if (image != null)
			{
				// The {resolution} placeholder is filled with the current resolution name.
				image.Load(product.iconPath.Replace("{resolution}", Kiss.Utils.Resolution.currentName), 0.3f);
			}

			if (_prevImage != null)
			{
				_prevImage.Load(product.iconPath.Replace("{resolution}", Kiss.Utils.Resolution.currentName), 0.3f);
			}
		}

		/// <summary>
		/// Gives the main icon as the start point for flying prizes, or null when there is no icon.
		/// </summary>
		public Transform GetProductTransform()
		{
			if (image != null)
			{
				return image.transform;
			}

			return null;
		}
	}
}
