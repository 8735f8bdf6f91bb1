using System.Collections.Generic;
using Kiss.Player;
using Newtonsoft.Json;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// Sends taskId using the base class HTTP method.
	/// </summary>
	public class TaskFinishRequest : ServerRequestBase
	{
		public uint taskId;

		public override string requestName { get { return "api/tasks/finish"; } }
	}

	/// <summary>
	/// The JSON keys differ from the property names: newTasks, has_tasks, available_daily_tasks.
	/// </summary>
	public class TaskFinishResponse
	{
		[JsonProperty("newTasks")]
		public List<Task> tasks { get; private set; }
		[JsonProperty("has_tasks")]
		public int hasTasks { get; private set; }
		[JsonProperty("available_daily_tasks")]
		public int availableDailyTasks { get; private set; }
	}
}
