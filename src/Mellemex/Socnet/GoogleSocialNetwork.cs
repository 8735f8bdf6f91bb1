using System;
using System.Collections;
using Mellemex.Utils;

namespace Mellemex.Socnet
{
	public class GoogleSocialNetwork : ISocialNetworkImpl
	{
		public override SocnetType socnetType
		{
			get { return SocnetType.Google; }
		}

		public override IEnumerator LoginAsync(ProgressState state)
		{
			string id = Setting("KISS_SOCIAL_ID", "local-user");
			string[] name = Setting("KISS_SOCIAL_NAME", "Local User").Split(' ', 2);
			meUser = new MeUser(id, "token-" + id, name[0], name.Length > 1 ? name[1] : string.Empty, Gender.Unknown, 0, string.Empty);
			state.Complete();
			yield break;
		}

		static string Setting(string name, string defaultValue)
		{
			string value = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrWhiteSpace(value) ? defaultValue : value.Trim();
		}
	}
}
