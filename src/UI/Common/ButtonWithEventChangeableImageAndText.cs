/*
 * Wires a button to a click callback that first logs a click statistic with the button's object
 * name. It also fills a remotely loaded image and a hidden text label.
 */
using Kiss.Statistics;
using Kiss.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Common
{
	[RequireComponent(typeof(Button))]
	public class ButtonWithEventChangeableImageAndText : ValidateMonoBehaviour
	{
		[Header("Components")]
		[SerializeField]
		public Button _button;
		[SerializeField]
		private RemoteRawImage _imageRaw;
		[SerializeField]
		private ImageEx _image;
		[SerializeField]
		private Text _text;

		public Action onButtonClick;

		public void Initialize(string url, string clanName)
		{
			Initialize();
			UpdateImage(url);
			_text.text = clanName;
			_text.gameObject.SetActive(false);
		}

		public void Initialize()
		{
			// Clearing listeners first keeps repeated Initialize calls from stacking click
			// handlers.
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(ButtonClicked);
			_image.gameObject.SetActive(true);
			_text.gameObject.SetActive(false);
		}

		private void UpdateImage(string url)
		{
			// When the remote load reports back through this callback, the placeholder image is
			// hidden.
			_imageRaw.Load(url, 0.3f, () => { _image.gameObject.SetActive(false);});
		}

		private void UpdateText(string text)
		{
			_text.text = text;
		}

		private void ButtonClicked()
		{
			Statistic.Send(LogKeys.clickButton, _button.gameObject.name);
			onButtonClick();
		}
	}
}
