/*
 * Request to skip a task, identified by taskId, and the response that holds the new task list and
 * the task counters.
 */
using System.Collections.Generic;
using Kiss.Player;
using Newtonsoft.Json;
using Kiss.Utils;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	public class TaskSkipRequest : ServerRequestBase
	{
		/// <summary>
		/// Public field, so it is serialized into the request body.
		/// </summary>
		public uint taskId;

		/// <summary>
		/// JsonIgnore keeps the endpoint path and the HTTP method out of the serialized request.
		/// </summary>
		[JsonIgnore]
		public override string requestName { get { return "api/tasks/skip_task"; } }

		[JsonIgnore]
		public override HTTPMethod httpMethod { get { return HTTPMethod.Post; } }
	}

	public class TaskSkipResponse
	{
		/// <summary>
		/// The private setters are filled through JsonProperty, mapping the snake_case keys and
		/// "newTasks".
		/// </summary>
		[JsonProperty("newTasks")]
		public List<Task> tasks { get; private set; }
		[JsonProperty("has_tasks")]
		public int hasTasks { get; private set; }
		[JsonProperty("available_daily_tasks")]
		public int availableDailyTasks { get; private set; }
	}
}
