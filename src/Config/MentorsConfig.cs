/*
 * Holds one deserialized boolean, read from the "is_mentor" key.
 */
using System;
using System.Runtime.Serialization;
using Kiss.Artifacts;
using UnityEngine;

namespace Kiss.Config
{
	[Serializable, DataContract]
	public class MentorsConfig
	{
		[DataMember(Name = "is_mentor")]
		public bool isMentor;
	}
}
