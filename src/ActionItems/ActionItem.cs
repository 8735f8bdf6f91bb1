/*
 * Data contracts for action items: ActionItem is one configured entry with its action id, cost and
 * points type, and ActionInventoryItem is an owned item with a level and end time. Each has a
 * read-only wrapper that passes its getters through to the wrapped object's fields. An
 * ActionInventoryItem can be built from an ActionItem or an ExpiredGood, copying the id and type.
 */
using System;
using System.Runtime.Serialization;
using Kiss.Utils;
using Newtonsoft.Json;
using Kiss.Artifacts;

namespace Kiss.ActionItems
{
	[Serializable]
	[DataContract]
	public class ActionItem : ReadOnlyProvider<ActionItemReadOnly>
	{
		/// <summary>
		/// The DataMember names are the JSON keys the objects are read from and written to.
		/// </summary>
		[DataMember(Name = "id")]
		public string itemId;
		[DataMember(Name = "type")]
		public Artifact.Type itemType;

		[DataMember(Name = "action_id")]
		public int actionId;
		[DataMember(Name = "action_cost")]
		public int actionCost;
		[DataMember(Name = "action_points_type")]
		public string pointType;
	}

	[Serializable]
	[DataContract]
	public class ActionInventoryItem : ReadOnlyProvider<ActionInventoryItemReadOnly>
	{
		[DataMember(Name = "id")]
		public string itemId;
		[DataMember(Name = "type")]
		public Artifact.Type itemType;
		[DataMember]
		public int level;
		[DataMember(Name = "end_time")]
		public long endTime;

		/// <summary>
		/// Not a DataMember, so it is not serialized; only the conversion constructors below set
		/// it.
		/// </summary>
		public int remaining;

		// Конструкторы только для клиента, могут создаваться заранее по желанию разработчиков
		public ActionInventoryItem() { }

		public ActionInventoryItem(ActionItem item)
		{
			itemId = item.itemId;
			itemType = item.itemType;
			remaining = (int)DateUtils.ConvertToUnixTimestamp(DateUtils.ConvertToRemaringTime(this.endTime));
		}

		/// <summary>
		/// Takes the id and type from the expired good; remaining is computed from the good's
		/// finishTime.
		/// </summary>
		public ActionInventoryItem(ExpiredGood item)
		{
			itemId = item.id;
			itemType = item.type;
			remaining = (int)DateUtils.ConvertToUnixTimestamp(DateUtils.ConvertToRemaringTime(item.finishTime));
		}
	}

	/// <summary>
	/// Read-only view over an ActionItem: every property returns the matching field of _object, so
	/// later changes to that object show through.
	/// </summary>
	public class ActionItemReadOnly : ReadOnlyBase<ActionItem>
	{
		public string itemId
		{
			get { return _object.itemId; }
		}

		public int actionId
		{
			get { return _object.actionId; }
		}

		public Artifact.Type itemType
		{
			get { return _object.itemType; }
		}

		public int actionCost
		{
			get { return _object.actionCost; }
		}

		public string pointType
		{
			get { return _object.pointType; }
		}
	}

	/// <summary>
	/// Read-only view over an ActionInventoryItem, including the client-only remaining value.
	/// </summary>
	public class ActionInventoryItemReadOnly : ReadOnlyBase<ActionInventoryItem>
	{
		public string itemId
		{
			get { return _object.itemId; }
		}

		public Artifact.Type itemType
		{
			get { return _object.itemType; }
		}

		public int remaining
		{
			get { return _object.remaining; }
		}

		public int level
		{
			get { return _object.level; }
		}

		public long endTime
		{
			get { return _object.endTime; }
		}
	}
}
