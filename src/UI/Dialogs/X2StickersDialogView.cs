/*
 * Fills the promotion dialog's headings, banner image, button label and countdown end time from
 * config and localization. It forwards the button press to its dialog model.
 */
using System;
using Kiss.Config;
using Kiss.Utils;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Dialogs
{
	public class X2StickersDialogView : AnimatedAppearDialogView<X2StickersDialog>
	{
		[SerializeField]
		private Text _title;
		[SerializeField]
		private Text _actTitle;
		[SerializeField]
		private Text _description;
		[SerializeField]
		private Text _btnText;
		[SerializeField]
		private RemoteRawImage _image;
		[SerializeField]
		private Timer _timer = null;

		public Timer timer { get { return _timer; } }

		public void Initialize(DateTime timeEnd)
		{
			// These are the fallbacks used when the config has no stickers sale: coefficient "2"
			// and no image template.
			string coef = "2";
			string url = string.Empty;

			if (SingletonMonoBehaviour<GameConfig>.instance.sales.stickers != null)
			{
				coef = SingletonMonoBehaviour<GameConfig>.instance.sales.stickers.coefficient.ToString();
				// Both placeholders are substituted. For example, coefficient 3 turns {coef} into
				// "3", and {resolution} becomes the current resolution name.
				url = SingletonMonoBehaviour<GameConfig>.instance.sales.stickers.imageUrlTemplate.Replace("{resolution}", Kiss.Utils.Resolution.currentName).Replace("{coef}", coef);
			}
			// Each localized string has its {coefficient} placeholder replaced with the same coef,
			// so all texts agree on the multiplier.
			_title.text = LocalizationData.instance.GetString("x2promo_stickers_header", "Twice as many stickers").Replace("{coefficient}", coef);
			_actTitle.text = LocalizationData.instance.GetString("x2promo_stickers_ribbon", "Action x2 for stickers").Replace("{coefficient}", coef);
			_description.text = LocalizationData.instance.GetString("x2promo_stickers_description", "Now you get x2 stickers in album. Use action, collect stickers and get a reward unique frames, hats and name decoration").Replace("{coefficient}", coef);
			_image.Load(url);

			// When the album screen is already open the button reads Close, which matches
			// GoToAlbums only hiding in that case.
			if (SingletonMonoBehaviour<UIManager>.instance.currentScreen.GetType() == typeof(Albums.AlbumScreen))
			{
				_btnText.text = LocalizationData.instance.GetString("close", "Close");
			}
			else
			{
				_btnText.text = LocalizationData.instance.GetString("move_in_album", "Go to albums");
			}

			_timer.endTime = timeEnd;
		}

		public void OnAlbumsBtnPressed()
		{
			_model.GoToAlbums();
		}
	}
}
