/*
 * Logs in without any remote service. Unity's device unique identifier is used as both the social
 * id and the token, the names and avatar are empty, and the state completes at once.
 */
using System.Collections;
using Mellemex.Utils;
using UnityEngine;

namespace Mellemex.Socnet
{
	public class MobileDeviceNetwork : ISocialNetworkImpl
	{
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
	}
}
