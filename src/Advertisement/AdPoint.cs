/*
 * Data-contract pair of an ad point name and a count.
 */
using System;
using System.Runtime.Serialization;

namespace Kiss.Advertisement
{
	[Serializable, DataContract]
	public class AdPoint
	{
		[DataMember] public string point;
		[DataMember] public int count;
	}
}
