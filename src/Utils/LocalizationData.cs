/*
 * Stores localized strings per key, with one slot per supported language, plus plural forms, in a
 * ScriptableObject asset loaded from Resources. The static instance loads the asset on first
 * access and builds dictionary caches from the serialized lists. Play-mode lookups read those
 * caches, while edit-mode lookups scan the lists. Parse fills the list from per-language text
 * files through an editor context menu. LoadStrings merges a flat key/value map for the current
 * system language and then raises onLocalizationLoaded. Reads and writes both pick the slot by
 * Application.systemLanguage, with English as the fallback.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Kiss.Utils
{
	public class LocalizationData : ScriptableObject
	{
		public List<Localization> localization = new List<Localization>();
		public List<Plural> plural = new List<Plural>();

		public Action onLocalizationLoaded;

		//Need remove null propagation operator, because CustomMonoBehaviour implement overload ==
#pragma warning disable 0108
		private static LocalizationData _instance;
		public static LocalizationData instance
		{
			get
			{
				if (_instance == null)
				{
					// The asset must be named LocalizationData and sit in a Resources folder; if
					// this load returns null, the Clear call below throws.
					_instance = Resources.Load("LocalizationData") as LocalizationData;
					_instance._cachedLocalization.Clear();
					_instance._cachedPlural.Clear();
					// A key listed twice makes Dictionary.Add throw, so each key may appear only
					// once in each list.
					foreach (var loc in _instance.localization)
						_instance._cachedLocalization.Add(loc.key.ToString(), loc);
					foreach (var loc in _instance.plural)
						_instance._cachedPlural.Add(loc.key.ToString(), loc);
				}

				return _instance;
			}
		}
#pragma warning restore 0108
		/// <summary>
		/// When true, a lookup that misses logs a warning before returning the default.
		/// </summary>
		private bool logMissingKeys = false;

		/// <summary>
		/// Only play-mode lookups read these caches; edit-mode lookups scan the serialized lists,
		/// so the two can differ after LoadStrings.
		/// </summary>
		private Dictionary<string, Localization> _cachedLocalization = new Dictionary<string, Localization>();
		private Dictionary<string, Plural> _cachedPlural = new Dictionary<string, Plural>();

	/// <summary>
	/// Editor action: for each listed language it reads the text asset LocaleParse/&lt;code&gt; and
	/// merges every line shaped 'key' =&gt; 'value' into the serialized list. It does not touch the
	/// caches.
	/// </summary>
	[UnityEngine.ContextMenu("Parse")]
	public void Parse()
	{
		UnityEngine.Debug.Log("Parsing strings");
		var codeToFile = new Dictionary<SystemLanguage, string>
		{
			{SystemLanguage.English, "en"},
			{SystemLanguage.German, "de"},
			{SystemLanguage.Spanish, "es"},
			{SystemLanguage.French, "fr"},
			{SystemLanguage.Italian, "it"},
			{SystemLanguage.Polish, "pl"},
			{SystemLanguage.Portuguese, "pt"},
			{SystemLanguage.Turkish, "tr"},
			{SystemLanguage.Russian, "ru"},
		};
		foreach (var kv in codeToFile)
		{
			var sl = kv.Key;
			var filePrefix = kv.Value;
			var file = (TextAsset)UnityEngine.Resources.Load("LocaleParse/" + filePrefix, typeof(TextAsset));
			if (file == null)
			{
				UnityEngine.Debug.LogError("Cant open " + filePrefix);
				continue;
			}
			var text = file.text;
			var lines = text.Split(new char[] { '\n' });
			foreach (var l in lines)
			{
				//'ads_types.cross_promo_short_label'
				var keyStartIndex = l.IndexOf('\'');
				//' => '
				var valueStartIndex = l.IndexOf("' => '");
				var valueEndIndex = l.LastIndexOf('\'');
				// For the line  'a.b' => 'Hi', the indices are key start 2, value start 6 and
				// value end 14; this gives key "a.b" and value "Hi". The 6 is the length of the
				// separator. Lines without a closing quote after the separator are skipped.
				if (keyStartIndex < 0 || valueStartIndex <= keyStartIndex || valueEndIndex < valueStartIndex + 6)
					continue;
				var key = l.Substring(keyStartIndex + 1, valueStartIndex - keyStartIndex - 1);

				var value = l.Substring(valueStartIndex + 6, valueEndIndex - (valueStartIndex + 6));
				// The value runs to the last quote on the line, so escaped quotes inside it
				// survive and are unescaped here.
				value = value.Replace("\\'", "'");

				// Lines for the same key in different language files merge into one entry, each
				// filling its own slot; an empty value leaves its slot unchanged.
				var locInList = localization.Find(x => x.key == key);
				if (locInList == null)
				{
					locInList = new Localization();
					locInList.key = key;
					localization.Add(locInList);
				}
				locInList.AddLocalization(sl, value);

				UnityEngine.Debug.Log(sl.ToString() + " \"" + key + "\" - \"" + value + "\"");
			}
		}
	}

		/// <summary>
		/// Splits the map into plural keys, which end in _zero, _one, _few, _many or _other, and
		/// plain keys. It stores every value in the slot for the current system language.
		/// </summary>
		public void LoadStrings(Dictionary<string, string> strings)
		{
			// Plural forms are rebuilt from scratch on every call, so only the forms in this map
			// remain.
			plural.Clear();

			_cachedPlural = new Dictionary<string, Plural>();
			_cachedLocalization = new Dictionary<string, Localization>();

			foreach (var loc in localization)
				_cachedLocalization.Add(loc.key.ToString(), loc);

			var postfix = new string[] { "zero", "one", "few", "many", "other" };
			foreach (var kv in strings)
			{
				var pluralKey = false;
				foreach (var ps in postfix)
					if (kv.Key.EndsWith("_" + ps))
					{
						pluralKey = true;

						//Cut postfix "_xxxx"
						var lastDotIndex = kv.Key.LastIndexOf('_');
						if (lastDotIndex < 0) continue;
						// Cuts at the last underscore, so "shop_item_few" becomes plural key
						// "shop_item" with form few.
						var pluralLocKey = kv.Key.Substring(0, lastDotIndex);

						Plural pluralLoc = null;
						if (!_cachedPlural.TryGetValue(pluralLocKey, out pluralLoc))
						{
							pluralLoc = new Plural() { key = pluralLocKey };
							plural.Add(pluralLoc);
							_cachedPlural.Add(pluralLocKey, pluralLoc);
						}

						switch (ps)
						{
							case "zero": pluralLoc.zero.AddLocalization(Application.systemLanguage, kv.Value); break;
							case "one": pluralLoc.one.AddLocalization(Application.systemLanguage, kv.Value); break;
							case "few": pluralLoc.few.AddLocalization(Application.systemLanguage, kv.Value); break;
							case "many": pluralLoc.many.AddLocalization(Application.systemLanguage, kv.Value); break;
							case "other": pluralLoc.other.AddLocalization(Application.systemLanguage, kv.Value); break;
						}
					}

				if (!pluralKey)
				{
					// Known keys are updated in place in the serialized entry.
					var existedLocalization = localization.FirstOrDefault(x => x.key == kv.Key);
					if (existedLocalization != null)
					{
						existedLocalization.AddLocalization(Application.systemLanguage, kv.Value);
						_cachedLocalization[kv.Key].AddLocalization(Application.systemLanguage, kv.Value);
					}
					else
					{
						// New keys go only into the cache, not the list, so edit-mode lookups and
						// the next cache rebuild don't see them.
						var loc = new Localization() { key = kv.Key };
						loc.AddLocalization(Application.systemLanguage, kv.Value);
						_cachedLocalization.Add(kv.Key, loc);
					}
				}
			}

			// Subscribers such as LocalizeText re-fetch their text here.
			if (onLocalizationLoaded != null)
				onLocalizationLoaded();
		}

		public string GetString(string key, string defaultText = null)
		{
			// Outside play mode the lists are scanned linearly. In play mode the cache is used and
			// literal \n sequences become newlines. A miss returns defaultText.
			if (!Application.isPlaying)
			{
				for(int i = 0; i < localization.Count; i++)
				{
					if (localization[i].key == key)
						return localization[i].GetString();
				}
			}
			else
			{
				Localization loc = null;
				if (_cachedLocalization.TryGetValue(key.ToString(), out loc))
					return loc.GetString().Replace("\\n", "\n");
			}
			if (logMissingKeys)
				UnityEngine.Debug.LogWarning("Can't find localization for key:" + key);
			return defaultText;
		}

		/// <summary>
		/// Picks the plural form for val by the rules in Plural.GetString; a missing key returns
		/// defaultText.
		/// </summary>
		public string GetString(string key, string defaultText, long val)
		{
			if (!Application.isPlaying)
			{
				for (int i = 0; i < plural.Count; i++)
				{
					if (plural[i].key == key)
						return plural[i].GetString(val);
				}
			}
			else
			{
				Plural pl = null;
				if (_cachedPlural.TryGetValue(key.ToString(), out pl))
					return pl.GetString(val);
			}
			if (logMissingKeys)
				UnityEngine.Debug.LogWarning("Can't find localization plural for key:" + key);
			return defaultText;
		}

		/// <summary>
		/// Holds one string per supported language, keyed by system language.
		/// </summary>
		[System.Serializable]
		public class LocaleStrings
		{
			public string en;
			public string de;
			public string es;
			public string fr;
			public string it;
			public string pl;
			public string pt;
			public string ru;
			public string tr;

			public void AddLocalization(SystemLanguage language, string str)
			{
				// Empty input never overwrites an existing translation.
				if (string.IsNullOrEmpty(str)) return;

				str = str.Replace("\\n", "\n").Replace("&quot;", "\"");

				// Any language not matched below, English included, writes the en slot; for
				// example, Japanese lands in en.
				if (language == SystemLanguage.German)
					de = str;
				else if (language == SystemLanguage.Spanish)
					es = str;
				else if (language == SystemLanguage.French)
					fr = str;
				else if (language == SystemLanguage.Italian)
					it = str;
				else if (language == SystemLanguage.Polish)
					pl = str;
				else if (language == SystemLanguage.Portuguese)
					pt = str;
				else if (language == SystemLanguage.Russian)
					ru = str;
				else if (language == SystemLanguage.Turkish)
					tr = str;
				else
					en = str;
			}

			public string GetString()
			{
				// The system language's slot is returned whenever it differs from string.Empty;
				// otherwise en is returned.
				if (Application.systemLanguage == SystemLanguage.German && de != string.Empty)
					return de;

				if (Application.systemLanguage == SystemLanguage.Spanish && es != string.Empty)
					return es;

				if (Application.systemLanguage == SystemLanguage.French && fr != string.Empty)
					return fr;

				if (Application.systemLanguage == SystemLanguage.Italian && it != string.Empty)
					return it;

				if (Application.systemLanguage == SystemLanguage.Polish && pl != string.Empty)
					return pl;

				if (Application.systemLanguage == SystemLanguage.Portuguese && pt != string.Empty)
					return pt;

				if (Application.systemLanguage == SystemLanguage.Russian && ru != string.Empty)
					return ru;

				if (Application.systemLanguage == SystemLanguage.Turkish && tr != string.Empty)
					return tr;

				return en;
			}
		}

		/// <summary>
		/// Adds the lookup key to the per-language strings; Space only spaces it in the Inspector.
		/// </summary>
		[System.Serializable]
		public class Localization : LocaleStrings
		{
			[Space]
			public string key;
		}

		[System.Serializable]
		public class Plural
		{
			public string key;
			public LocaleStrings zero = new LocaleStrings();
			public LocaleStrings one = new LocaleStrings();
			public LocaleStrings few = new LocaleStrings();
			public LocaleStrings many = new LocaleStrings();
			public LocaleStrings other = new LocaleStrings();

			/// <summary>
			/// Chooses the plural form from count and the system language, then reads that form's
			/// string for the same language.
			/// </summary>
			public string GetString(long count)
			{
				var currentLocale = Application.systemLanguage;

				switch (currentLocale)
				{
					case SystemLanguage.English:
					case SystemLanguage.Spanish:
					case SystemLanguage.German:
					case SystemLanguage.Portuguese:
					case SystemLanguage.Italian:
						{
							// Both 0 and 1 use the one form here, while 2 and above use other.
							if ((count == 0) || (count == 1))
								return one.GetString();

							return other.GetString();
						}
					case SystemLanguage.French:
						{
							if ((count >= 0) && (count < 2))
								return one.GetString();

							return other.GetString();
						}
					case SystemLanguage.Polish:
						{
							// Examples: 1 gives one, 3 gives few, 13 and 22 give other, and 5
							// gives other.
							var n100 = count % 100;
							var n10 = count % 10;
							if (count == 1)
								return one.GetString();

							if ((n10 >= 2) && (n10 <= 4))
								if ((n100 < 12) || (n100 > 14))
									if ((n100 < 22) || (n100 > 24))
										return few.GetString();

							return other.GetString();
						}
					case SystemLanguage.Russian:
						{
							// Examples: 21 gives one, 3 gives few, 11 and 5 give many. Because %
							// keeps the sign, only negative counts can reach other.
							var n100 = count % 100;
							var n10 = count % 10;
							if ((n10 == 1) && (n100 != 11))
								return one.GetString();

							if ((n10 >= 2) && (n10 <= 4))
								if ((n100 < 12) || (n100 > 14))
									return few.GetString();

							if ((n10 == 0) || ((n10 >= 5) && (n10 <= 9)) || ((n100 >= 11) && (n100 <= 14)))
								return many.GetString();

							return other.GetString();
						}
					case SystemLanguage.Turkish:
						return other.GetString();

					default:
						{
							return other.GetString();
						}
				}
			}
		}

	}
}
