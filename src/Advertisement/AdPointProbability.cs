/*
 * Data-contract pair of an ad point name and its percentage probability.
 */
using System;
using System.Runtime.Serialization;

namespace Kiss.Advertisement
{
	[Serializable, DataContract]
	public class AdPointProbability
	{
		[DataMember] public string point;
		[DataMember] public int probability;
	}
}
