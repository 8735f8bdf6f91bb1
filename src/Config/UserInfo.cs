/*
 * Carries the account creation value, read from the key "created" as an unsigned 64-bit integer.
 */
using System.Runtime.Serialization;

namespace Kiss.Config
{
	[DataContract]
	[System.Serializable]
	public class UserInfo
	{
		[DataMember(Name = "created")]
		public ulong createdTime;
	}
}
