// Stands in for Unity's WWW.EscapeURL and ColorUtility.TryParseHtmlString.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Unity's WWW also downloads from a URL; this stub keeps only EscapeURL.
	/// </summary>
	public class WWW
	{
		const string _forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

		public static string EscapeURL(string s)
		{
			if (s == null)
				return null;
			var result = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ')
					result.Append('+');
				else if (b < 32 || b > 126 || _forbidden.IndexOf((char)b) >= 0)
					result.Append('%').Append(b.ToString("x2"));
				else
					result.Append((char)b);
			}
			return result.ToString();
		}
	}

	/// <summary>
	/// Unity's ColorUtility also formats colors as hex strings; this stub only parses.
	/// </summary>
	public static class ColorUtility
	{
		static readonly Dictionary<string, string> _named = new Dictionary<string, string>
		{
			{ "red", "FF0000FF" }, { "cyan", "00FFFFFF" }, { "blue", "0000FFFF" }, { "darkblue", "0000A0FF" },
			{ "lightblue", "ADD8E6FF" }, { "purple", "800080FF" }, { "yellow", "FFFF00FF" }, { "lime", "00FF00FF" },
			{ "fuchsia", "FF00FFFF" }, { "white", "FFFFFFFF" }, { "silver", "C0C0C0FF" }, { "grey", "808080FF" },
			{ "black", "000000FF" }, { "orange", "FFA500FF" }, { "brown", "A52A2AFF" }, { "maroon", "800000FF" },
			{ "green", "008000FF" }, { "olive", "808000FF" }, { "navy", "000080FF" }, { "teal", "008080FF" },
			{ "aqua", "00FFFFFF" }, { "magenta", "FF00FFFF" }
		};

		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(1f, 1f, 1f, 1f);
			if (string.IsNullOrEmpty(htmlString))
				return false;
			string hex;
			if (htmlString[0] == '#')
			{
				hex = htmlString.Substring(1);
				if (hex.Length == 3 || hex.Length == 4)
				{
					var doubled = new StringBuilder();
					foreach (char c in hex)
						doubled.Append(c).Append(c);
					hex = doubled.ToString();
				}
				if (hex.Length == 6)
					hex += "FF";
				if (hex.Length != 8)
					return false;
			}
			else if (!_named.TryGetValue(htmlString.ToLowerInvariant(), out hex))
				return false;
			if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out uint rgba))
				return false;
			color = new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
			return true;
		}
	}
}
