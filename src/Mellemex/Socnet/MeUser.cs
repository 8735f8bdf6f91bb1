/*
 * User for the signed-in account that also keeps the token given at construction; only this class
 * can set tokenId.
 */
using Mellemex.Utils;

namespace Mellemex.Socnet
{
	public class MeUser : User
	{
		public MeUser(string socialId, string token, string firstName, string surname, Gender sex, int age, string avatarUrl)
			: base(socialId, firstName, surname, sex, age, avatarUrl)
		{
			tokenId = token;
		}

		public string tokenId { get; private set; }
	}
}
