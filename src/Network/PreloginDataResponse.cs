/*
 * Reply to the pre-login call, holding help texts in several languages and a list of tags.
 * HelpTexts returns the text that matches the device language.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Kiss.Network
{
	public class PreloginDataResponse
	{
		[JsonProperty("help_texts")]
		public List<HelpTexts> helpText;

		[JsonProperty]
		public List<string> tags;
	}

	[Serializable]
	public class HelpTexts
	{
		[JsonProperty] public string ru;
		[JsonProperty] public string en;
		[JsonProperty] public string es;
		[JsonProperty] public string tr;
		[JsonProperty] public string de;
		[JsonProperty] public string pt;
		[JsonProperty] public string pl;
		[JsonProperty] public string fr;
		[JsonProperty] public string it;

		/// <summary>
		/// Checks Application.systemLanguage against each of the nine languages in turn, and any
		/// other language, such as Japanese, falls back to en. If the matched language's field is
		/// null, null is returned with no fallback to en.
		/// </summary>
		public string GetLocalizedHelpText()
		{
			if (Application.systemLanguage == SystemLanguage.Russian) return ru;
			if (Application.systemLanguage == SystemLanguage.English) return en;
			if (Application.systemLanguage == SystemLanguage.Spanish) return es;
			if (Application.systemLanguage == SystemLanguage.Turkish) return tr;
			if (Application.systemLanguage == SystemLanguage.German) return de;
			if (Application.systemLanguage == SystemLanguage.Portuguese) return pt;
			if (Application.systemLanguage == SystemLanguage.Polish) return pl;
			if (Application.systemLanguage == SystemLanguage.French) return fr;
			if (Application.systemLanguage == SystemLanguage.Italian) return it;

			return en;
		}

		public void OnDeserialized()
		{
		}
	}
}
