/*
 * Checks that a successful guest login records the current network, its platform id, the device id
 * as the user's social id and the last used network in PlayerPrefs, and that logout clears them.
 * It also checks that a failed login leaves no network set. Each test builds its component through
 * Make before logging in.
 */
using Kiss;
using Mellemex.Socnet;
using Mellemex.Utils;
using UnityEngine;
using Xunit;

namespace Kiss.Tests
{
	public class SocialNetworkTests
	{
		private static SocialNetwork Make(bool testLoginFail)
		{
			// Make resets the world, then creates the component and sets testLoginFail before
			// Initialize runs, so the flag is already in place when the test logs in.
			World.Fresh();
			var socialNetwork = new GameObject("socnet").AddComponent<SocialNetwork>();
			socialNetwork.testLoginFail = testLoginFail;
			World.Run(socialNetwork.Initialize(new ProgressState()));
			return socialNetwork;
		}

		[Fact]
		public void GuestLoginStoresTheUserAndTheNetworkUntilLogout()
		{
			SocialNetwork socialNetwork = Make(false);
			var state = new ProgressState();
			World.Run(socialNetwork.LoginAsync(SocnetType.MobileDevice, state));

			Assert.True(state.isSuccess, state.error);
			Assert.Equal(SocnetType.MobileDevice, socialNetwork.currentSocnet);
			Assert.Equal("md", socialNetwork.currentPlatformId);
			Assert.Equal(SystemInfo.deviceUniqueIdentifier, socialNetwork.meUser.socialId);
			// The last used network is stored as a name string, and GetLastLoggedNetwork reads it
			// back as MobileDevice.
			Assert.Equal("MobileDeviceNetwork", PlayerPrefs.GetString(PlayerPrefsKeys.lastUsedSocnetPrefsKey));
			Assert.Equal(SocnetType.MobileDevice, socialNetwork.GetLastLoggedNetwork());

			World.Run(socialNetwork.LogoutAsync(new ProgressState()));
			// After logout the saved network reads Empty, so nothing is left to resume from.
			Assert.Equal(SocnetType.Empty, socialNetwork.GetLastLoggedNetwork());
			Assert.Equal(SocnetType.Empty, socialNetwork.currentSocnet);
		}

		[Fact]
		public void FailedLoginLeavesNoNetwork()
		{
			SocialNetwork socialNetwork = Make(true);
			var state = new ProgressState();
			World.Run(socialNetwork.LoginAsync(SocnetType.Google, state));

			// With testLoginFail set, the login reports the error "test" and sets neither the
			// current nor the saved network.
			Assert.Equal("test", state.error);
			Assert.Equal(SocnetType.Empty, socialNetwork.currentSocnet);
			Assert.Equal(SocnetType.Empty, socialNetwork.GetLastLoggedNetwork());
		}
	}
}
