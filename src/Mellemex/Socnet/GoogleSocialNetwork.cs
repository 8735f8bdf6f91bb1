/*
 * Signs in through GoogleSignIn inside a coroutine. It polls the sign-in task once per frame and
 * reports failure when the task faults or is cancelled. Otherwise it stores the signed-in user as
 * meUser and completes the state.
 */
using System.Collections;
using System.Threading.Tasks;
using Google;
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
			Task<GoogleSignInUser> signIn = GoogleSignIn.DefaultInstance.SignIn();
			while (!signIn.IsCompleted)
			{
				yield return null;
			}
			if (signIn.IsFaulted || signIn.IsCanceled)
			{
				state.OnFailed("Google sign-in failed");
				yield break;
			}
			GoogleSignInUser user = signIn.Result;
			// This path supplies no gender, age or avatar, so they are set to Unknown, 0 and an
			// empty string.
			meUser = new MeUser(user.UserId, user.IdToken, user.GivenName, user.FamilyName, Gender.Unknown, 0, string.Empty);
			state.Complete();
		}
	}
}
