/*
 * One group of action items that share an artifact type, with its name, its animation and image
 * URL templates, and its list of items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Artifacts;
using Newtonsoft.Json;

namespace Kiss.ActionItems
{
	[Serializable]
	[DataContract]
	public class ActionItemsSet
    {
		[DataMember]
    	public string name;
		[DataMember]
		public Artifact.Type type;
		[DataMember(Name = "actions_animations")]
		public string staticAnimationsTemplate;
		[DataMember(Name = "actions_images")]
		public string staticImagesTemplate;
		/// <summary>
		/// Starts as an empty list, so lookups on a set whose JSON has no "items" key find nothing
		/// instead of failing.
		/// </summary>
		[DataMember(Name = "items")]
		public List<ActionItem> actionItems = new List<ActionItem>();
	}
}
