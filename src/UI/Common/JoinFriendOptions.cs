/*
 * Serializable options naming whether friend joining is enabled and a queued player's short
 * profile.
 */
using Kiss.Player;
using Kiss.Utils;
using System;
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;

namespace Kiss.UI.Common
{
	[Serializable]
	[DataContract]
	public class JoinFriendOptions
	{
		[DataMember]
		public bool enabled;
		[DataMember(Name = "is_queue")]
		public ShortProfile inQueue;
	}
}
