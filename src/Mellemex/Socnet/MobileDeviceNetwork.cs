using System.Collections;
using Mellemex.Utils;
using UnityEngine;

namespace Mellemex.Socnet
{
	public class MobileDeviceNetwork : ISocialNetworkImpl
	{
		public override bool isLogged
		{
			get { return meUser != null; }
		}

		public override SocnetType socnetType
		{
			get { return SocnetType.MobileDevice; }
		}

		public override IEnumerator LoginAsync(ProgressState state)
		{
			string deviceId = SystemInfo.deviceUniqueIdentifier;
			meUser = new MeUser(deviceId, deviceId, string.Empty, string.Empty, Gender.Unknown, 0, string.Empty);
			state.Complete();
			yield break;
		}

		public override IEnumerator LogoutAsync(ProgressState state)
		{
			meUser = null;
			state.Complete();
			yield break;
		}
	}
}
