// The one local user the sign-in stand-ins log in: id and name from KISS_SOCIAL_ID and KISS_SOCIAL_NAME, a token made from the id.
using System;

namespace Plugins
{
	internal static class LocalUser
	{
		public static string id
		{
			get { return Setting("KISS_SOCIAL_ID", "local-user"); }
		}

		public static string firstName
		{
			get { return Setting("KISS_SOCIAL_NAME", "Local User").Split(' ', 2)[0]; }
		}

		public static string lastName
		{
			get
			{
				var words = Setting("KISS_SOCIAL_NAME", "Local User").Split(' ', 2);
				return words.Length > 1 ? words[1] : string.Empty;
			}
		}

		public static string token
		{
			get { return "token-" + id; }
		}

		private static string Setting(string name, string defaultValue)
		{
			var value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrWhiteSpace(value) ? defaultValue : value.Trim();
		}
	}
}
