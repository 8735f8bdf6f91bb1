/*
 * Holds experiment membership flags and a string-keyed parameter map, each mapped from the
 * snake_case key named in its attribute.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Kiss.Config
{
	[Serializable]
	[DataContract]
	public class ExperimentConfig
	{
		[DataMember (Name = "in_experiment")]
		public bool inExperiment
		{
			get;
			private set;
		}

		[DataMember (Name = "is_target")]
		public bool isTarget
		{
			get;
			private set;
		}

		[DataMember (Name = "exp_data")]
		public Dictionary<string, string> experimentData
		{
			get;
			private set;
		}
	}
}
