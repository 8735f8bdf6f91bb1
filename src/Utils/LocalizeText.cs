/*
 * Keeps a UI text showing the localized string for its key, refreshing it at Start and whenever
 * LocalizationData raises onLocalizationLoaded. TextWithImages, when present, takes precedence
 * over Text. The current text is passed as the default, so a missing key leaves it unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.Utils
{
	[RequireComponent(typeof(Text))]
	public class LocalizeText : MonoBehaviour
	{
		[SerializeField]
		private string key = null;

		//Need remove null propagation operator, because CustomMonoBehaviour implement overload ==
#pragma warning disable 0108
		private Text _text;
		private TextWithImages _textWi;
#pragma warning restore 0108
		private void Start()
		{
			LocalizationData.instance.onLocalizationLoaded += UpdateText;
			_text = GetComponent<Text>();
			_textWi = GetComponent<TextWithImages>();
			UpdateText();
		}

		private void OnDestroy()
		{
			LocalizationData.instance.onLocalizationLoaded -= UpdateText;
		}

		private void UpdateText()
		{
			if (_textWi)
				_textWi.textWithImages = LocalizationData.instance.GetString(key, _textWi.textWithImages);
			else if (_text)
				_text.text = LocalizationData.instance.GetString(key, _text.text);
			else
				Debug.LogError("Haven't text component for localization in: " + gameObject.name);
		}

		/// <summary>
		/// Converts camelCase to snake_case and splits off digits, so "itemCount2" becomes
		/// "item_count_2"; a leading capital yields a leading underscore.
		/// </summary>
		[ContextMenu("Fix key")]
		private void FixKey()
		{
			var fixed_key = string.Empty;
			for (var i = 0; i < key.Length; i++)
			{
				if (char.IsUpper(key[i]))
				{
					fixed_key += '_';
					fixed_key += char.ToLower(key[i]);
				}
				else if (char.IsDigit(key[i]))
				{
					fixed_key += '_';
					fixed_key += key[i];
				}
				else
					fixed_key += key[i];
			}
			key = fixed_key;
		}
	}
}
