using Kiss.Player;
using UnityEngine;
using Newtonsoft.Json;
using Kiss.Utils;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	/// <summary>
	/// Sends the trigger string by POST. JsonIgnore keeps httpMethod out of serialization.
	/// </summary>
	public class DailyTaskTriggerRequest : ServerRequestBase
	{
		public string trigger;

		public override string requestName { get { return "api/dailytasks/trigger"; } }

		[JsonIgnore]
		public override HTTPMethod httpMethod { get { return HTTPMethod.Post; } }
	}
}
