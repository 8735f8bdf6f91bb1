/*
 * Holds a title and a details text and copies them into the placeholder's two labels when
 * SetupData is called.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.PlayerProfile
{
	public class EmptyListPlaceholderData
	{
		public string title;
		public string details;
	}
	public class EmptyListPlaceholder : MonoBehaviour
	{
		[SerializeField]
		Text _titleText;
		[SerializeField]
		Text _detailsText;

		public void SetupData(EmptyListPlaceholderData data)
		{
			_titleText.text = data.title;
			_detailsText.text = data.details;
		}
	}
}
