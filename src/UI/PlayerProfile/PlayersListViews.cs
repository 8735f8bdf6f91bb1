/*
 * Displays one league cup. The name and count are always set. A nonzero count loads the cup image
 * and shows the counter, while a zero count shows an empty-cup placeholder instead.
 */
using Kiss.UI.Shop;
using Kiss.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.PlayerProfile
{
	public class LeagueCupViewData
	{
		public string leagueName;
		public string cupImageUrl;
		public uint count;
	}

	public class LeagueCupView : MonoBehaviour
	{
		[SerializeField]
		RemoteRawImage _cupImage;
		[SerializeField]
		Text _countText;
		[SerializeField]
		Text _nameText;
		[SerializeField]
		GameObject _counterContainer;
		[SerializeField]
		ImageEx _emptyCup;


		public void SetData(LeagueCupViewData viewData)
		{
			_nameText.text = viewData.leagueName;
			_countText.text = viewData.count.ToString();

			bool hasCount = viewData.count != 0;
			if (hasCount)
			{
				_cupImage.Load(viewData.cupImageUrl);
				_emptyCup.gameObject.SetActive(false);
			}
			else
			{
				// With no cups, the remote image is made fully transparent instead of being
				// deactivated, and the counter container is hidden below.
				_cupImage.rawImage.color = new Color (1f,1f,1f,0f);
				_emptyCup.gameObject.SetActive(true);
			}
			_counterContainer.SetActive(hasCount);
		}



    }
}
