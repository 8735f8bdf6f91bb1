// Stands in for the Google Sign-In Unity plugin: signs in the local user on a later frame.
using System.Threading.Tasks;
using Plugins;
using UnityStandIn;

namespace Google
{
	public class GoogleSignIn
	{
		public static GoogleSignIn DefaultInstance { get; } = new GoogleSignIn();

		public Task<GoogleSignInUser> SignIn()
		{
			var signIn = new TaskCompletionSource<GoogleSignInUser>();
			var user = new GoogleSignInUser { UserId = LocalUser.id, IdToken = LocalUser.token, GivenName = LocalUser.firstName, FamilyName = LocalUser.lastName };
			Engine.Post(() => signIn.SetResult(user));
			return signIn.Task;
		}
	}

	public class GoogleSignInUser
	{
		public string UserId { get; internal set; }
		public string IdToken { get; internal set; }
		public string GivenName { get; internal set; }
		public string FamilyName { get; internal set; }
	}
}
