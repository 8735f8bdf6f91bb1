/*
 * Shows one reward item. Init stores the data, sets the quantity text, fills {resolution} in both
 * image URLs before loading them, and shows the time left when a duration is given. Animate reads
 * the stored data, so Init must have run first.
 */
using System;
using Kiss.Config;
using Kiss.UI;
using Kiss.UI.Effects;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;
using Resolution = Kiss.Utils.Resolution;

namespace Kiss
{
	public class RewardItemView : MonoBehaviour
	{
		[SerializeField]
		private Text quantity;
		[SerializeField]
		private Text additionalText;
		[SerializeField]
		private RemoteRawImage image;
		[SerializeField]
		private RemoteRawImage additionalImage;

		private FreeNoviceBonusItemData _dailyRewardItemData;

		public void Init(FreeNoviceBonusItemData dailyRewardItemData)
		{
			_dailyRewardItemData = dailyRewardItemData;
			
			SetIfNotNull(quantity, (x, y) => x.text = y, dailyRewardItemData.quantity.ToString());
			SetIfNotNull(image, (x, y) => x.Load(y), dailyRewardItemData.imageUrl.Replace("{resolution}", Resolution.currentName));
			SetIfNotNull(additionalImage, (x, y) => x.Load(y), dailyRewardItemData.additionalImageUrl.Replace("{resolution}", Resolution.currentName));
			// -1 marks an item with no duration. Any other value is read as seconds, so 90 becomes
			// a TimeSpan of one and a half minutes before formatting.
			if (dailyRewardItemData.duration != -1)
			{
				var timeSpanText = TimeSpan.FromSeconds(dailyRewardItemData.duration).FormatTimeLeft();
				SetIfNotNull(additionalText, (x, y) => x.text = y, timeSpanText);
			}
		}
		
		/// <summary>
		/// Skips the setter when either the view element or the value is null, so a prefab can
		/// leave optional fields unassigned.
		/// </summary>
		private void SetIfNotNull<T, TValue>(T data, Action<T, TValue> setter, TValue value)
		{
			if (data != null && value != null)
			{
				setter(data, value);
			}
		}

		public void Animate()
		{
			var url = _dailyRewardItemData.imageUrl.Replace("{resolution}", Resolution.currentName);
			// Known product types use the typed animation; Unknown falls back to the overload that
			// takes the image URL.
			if (_dailyRewardItemData.productType != ProductType.Unknown)
			{
				FlyingPrizesAnimator.instance.Animate(_dailyRewardItemData.productType, image.rectTransform, _dailyRewardItemData.quantity);	
			}
			else
			{
				FlyingPrizesAnimator.instance.Animate(url, "all", image.rectTransform, _dailyRewardItemData.quantity);		
			}
		}
	}
}
