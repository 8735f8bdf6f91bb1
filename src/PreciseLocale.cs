/*
 * Builds a language_REGION code from the current culture, such as de_AT for de-AT. The invariant
 * culture, whose name is empty, gives en_US. A neutral culture gets the region US, so plain fr
 * gives fr_US.
 */
using System.Globalization;

namespace Kiss
{
	public static class PreciseLocale
	{
		public static string GetLanguageID()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			if (string.IsNullOrEmpty(culture.Name))
			{
				return "en_US";
			}
			return culture.TwoLetterISOLanguageName + "_" + GetRegion();
		}

		public static string GetRegion()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			if (culture.IsNeutralCulture || string.IsNullOrEmpty(culture.Name))
			{
				return "US";
			}
			// RegionInfo is built only from specific culture names, because neutral names were
			// already sent to the US fallback above.
			return new RegionInfo(culture.Name).TwoLetterISORegionName;
		}
	}
}
