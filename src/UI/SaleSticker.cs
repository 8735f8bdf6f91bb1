/*
 * Shows a sale sticker with a message and countdown, styled by a per-type Behaviour preset chosen
 * in the inspector. Setup sets text, timer end, colors, size and which texts are visible. For the
 * coins bonus type it starts a coroutine that loops forever, tweening the sticker between
 * collapsed and expanded widths while cross-fading two localized texts. The loop runs until
 * coroutines are stopped, for example by the next coins bonus Setup or by the object being
 * deactivated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Config;
using Mellemex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Kiss.Utils;

namespace Kiss.UI
{
	public class SaleSticker : MonoBehaviour
	{
		[SerializeField]
		private Text _stickerText;
		[SerializeField]
		private Text _animatedText1;
		[SerializeField]
		private Text _animatedText2;
		[SerializeField]
		private Timer _timer;
		[SerializeField]
		private ImageEx _back;
		[SerializeField]
		private ContentSizeFitter _sizeFitter;
		[SerializeField]
		private List<Behaviour> _behaviours;

		[Header("Coins bonus sale")]
		[SerializeField]
		private float _coinsSaleBonusCollapsedTime = 5;
		[SerializeField]
		private float _coinsSaleBonusExpandedTime = 5;
		[SerializeField]
		private float _coinsSaleBonusAnimationTime = 0.5f;
		[SerializeField]
		private AnimationCurve _coinsSaleBonusAnimationCurve;
		[SerializeField]
		private Vector2 _coinsSaleBonusCollapsedSize;
		[SerializeField]
		private Vector2 _coinsSaleBonusExpandedSize;
		[SerializeField]
		private string _coinsSaleBonusCollapsedTextKey;
		[SerializeField]
		private string _coinsSaleBonusExpandedTextKey;
		/// <summary>
		/// Padding added to the measured text width when computing the sticker sizes.
		/// </summary>
		[SerializeField]
		private float _coinsSaleBonusSizeBOrder = 20;

		private Text _timerText;


		public void Setup(string message, int leftTime = 0, Type type = Type.Orange)
		{
			_stickerText.gameObject.SetActive(true);
			_stickerText.text = message;
			// An empty or null message hides the whole sticker, though the rest of the setup still
			// runs.
			gameObject.SetActive(!string.IsNullOrEmpty(message));

			// leftTime is in seconds from now, so 90 gives an end time one and a half minutes
			// ahead.
			_timer.endTime = DateTime.Now + new TimeSpan(0, 0, leftTime);
			if (_timerText == null)
				_timerText = _timer.GetComponent<Text>();

			// The first preset with a matching type is used. With no match, colors, size and
			// visibility are left as before.
			Behaviour b = _behaviours.Find(x => x.type == type);

			if (b != null)
			{

				_back.sprite = b.background.sprite;
				_sizeFitter.enabled = b.fittingSize;

				_back.color = b.stickerColor;
				_stickerText.color = b.textColor;
				_animatedText1.color = b.textColor;
				_animatedText2.color = b.textColor;
				_timerText.color = b.textColor;

				// Animated presets hide the plain and timer texts and show the two animated texts
				// instead.
				_stickerText.enabled = !b.animated;
				_timerText.enabled = !b.animated;
				_animatedText1.enabled = b.animated;
				_animatedText2.enabled = b.animated;

				if (b.fittingSize)
				{
					_sizeFitter.enabled = true;
				}
				else
				{
					// Without fitting, the inspector size is applied and the fitter is turned off
					// so it does not override it.
					_back.rectTransform.sizeDelta = (b.size);
					_sizeFitter.enabled = false;
				}

				if (b.type == Type.CoinsBonusSale)
				{
					// Stopping first keeps only one animation loop running when Setup is called
					// again.
					StopAllCoroutines();
					StartCoroutine(CoinsBonusSaleBehaviour());
				}
			}
		}

		[Serializable]
		public class Behaviour
		{
			public Type type;
			public SpriteRef background;
			public bool fittingSize;
			public Vector2 size;
			public Color32 stickerColor = Color.white;
			public Color32 textColor = Color.white;
			public bool animated;
		}
		public enum Type
		{
			Orange,
			Red,
			Black,
			CoinsBonusSale
		}

		private IEnumerator CoinsBonusSaleBehaviour()
		{
			_stickerText.gameObject.SetActive(false);
			_animatedText1.text = LocalizationData.instance.GetString(_coinsSaleBonusCollapsedTextKey, "Sale!");
			_animatedText2.text = LocalizationData.instance.GetString(_coinsSaleBonusExpandedTextKey, "coinsSaleBonus big Sale!");

			Color animatedText1Color = _animatedText1.color;
			Color animatedText2Color = _animatedText2.color;
			animatedText1Color.a = 1;
			// The collapsed text starts fully visible and the expanded text fully transparent.
			animatedText2Color.a = 0;
			_animatedText1.color = animatedText1Color;
			_animatedText2.color = animatedText2Color;

			// Waiting one frame lets the new texts report their preferredWidth before sizes are
			// derived.
			yield return new WaitForEndOfFrame();

			float width1 = _animatedText1.preferredWidth;
			float width2 = _animatedText2.preferredWidth;

			float thisWidth = (transform as RectTransform).GetRectRelativeToParent().width;

			// Only x is derived, and y keeps its inspector value. For example, text 60 wide,
			// sticker 100 wide and border 20 give x = 60 - 100 + 20 = -20.
			_coinsSaleBonusCollapsedSize.x = width1 - thisWidth + _coinsSaleBonusSizeBOrder;
			_coinsSaleBonusExpandedSize.x = width2 - thisWidth + _coinsSaleBonusSizeBOrder;

			if (SingletonMonoBehaviour<GameConfig>.instance.coinsBonusSale != null)
			{
				// The background tint comes from the game config's HTML color string when that
				// config exists.
				ColorUtility.TryParseHtmlString(SingletonMonoBehaviour<GameConfig>.instance.coinsBonusSale.coinsPanelStickerColor, out Color color);
				_back.color = color;
			}

			float time = 0;
			Vector2 currentSize = _back.rectTransform.sizeDelta;
			// The first tween moves from the current size to collapsed. Clamp01 caps the progress
			// at 1, so the last frame lands on the target. With an animation time of zero or
			// below, no tween steps run.
			while (time < _coinsSaleBonusAnimationTime)
			{
				time += Time.deltaTime;
				// E.g. animation time 0.5 and 0.25 s elapsed give coef 0.5, which is then shaped
				// by the curve.
				float coef = Mathf.Clamp01(time / _coinsSaleBonusAnimationTime);
				float smoothCoef = _coinsSaleBonusAnimationCurve.Evaluate(coef);
				_back.rectTransform.sizeDelta = Vector2.Lerp(currentSize, _coinsSaleBonusCollapsedSize, smoothCoef);
				yield return new WaitForEndOfFrame();
			}

			while (true)
			{
				yield return new WaitForSeconds(_coinsSaleBonusCollapsedTime);

				time = 0;
				while (time < _coinsSaleBonusAnimationTime)
				{
					time += Time.deltaTime;
					float coef = Mathf.Clamp01(time / _coinsSaleBonusAnimationTime);
					float smoothCoef = _coinsSaleBonusAnimationCurve.Evaluate(coef);
					_back.rectTransform.sizeDelta = Vector2.Lerp(_coinsSaleBonusCollapsedSize, _coinsSaleBonusExpandedSize, smoothCoef);

					// Expanding fades text 1 out as text 2 fades in, and the collapse tween below
					// does the reverse.
					animatedText1Color.a = 1 - smoothCoef;
					animatedText2Color.a = smoothCoef;
					_animatedText1.color = animatedText1Color;
					_animatedText2.color = animatedText2Color;

					yield return new WaitForEndOfFrame();
				}

				yield return new WaitForSeconds(_coinsSaleBonusExpandedTime);

				time = 0;
				while (time < _coinsSaleBonusAnimationTime)
				{
					time += Time.deltaTime;
					float coef = Mathf.Clamp01(time / _coinsSaleBonusAnimationTime);
					float smoothCoef = _coinsSaleBonusAnimationCurve.Evaluate(coef);
					_back.rectTransform.sizeDelta = Vector2.Lerp(_coinsSaleBonusExpandedSize, _coinsSaleBonusCollapsedSize, smoothCoef);

					animatedText1Color.a = smoothCoef;
					animatedText2Color.a = 1 - smoothCoef;
					_animatedText1.color = animatedText1Color;
					_animatedText2.color = animatedText2Color;

					yield return new WaitForEndOfFrame();
				}
			}
		}
	}
}
