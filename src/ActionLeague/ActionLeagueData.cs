/*
 * Server state of the action league, with derived properties for the time left and the current
 * stage. ActionLeagueCups holds a named cup value and RoleAchievingCounters an id with a count.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Kiss.Player;
using Kiss.Utils;
using Newtonsoft.Json;

namespace Kiss.ActionLeague
{
	[Serializable]
	[DataContract]
	public class ActionLeagueData
    {
        #region Server data
        [DataMember(Name = "counters")]
		public List<RoleAchievingCounters> overalActionCounters;
		[DataMember(Name = "cups")]
		public List<ActionLeagueCups> actionLeagueCups;
		[DataMember(Name = "actual_counters")]
		public List<RoleAchievingCounters> currentActionCounters;
		[DataMember(Name = "role")]
		public int roleIdInActionLeague;
		[DataMember(Name = "points")]
		public ulong pointsOfActionLeague;
		[DataMember(Name = "event")]
		public string actionEventName;
		[DataMember(Name = "timeout")]
		public ulong timeoutOfActionLeague;
		[DataMember(Name = "is_prepare")]
		public bool isPrepareOfActionLeague;
		#endregion

		/// <summary>
		/// A role id of 0 means the player has no role in the league.
		/// </summary>
		public bool isIHaveRole => roleIdInActionLeague != 0;
		/// <summary>
		/// Compares the server timeout, converted by DateUtils, with the local clock, so the result
		/// shifts if the device clock is off.
		/// </summary>
		public TimeSpan timeLeft => DateUtils.ConvertToDateTime(timeoutOfActionLeague) - DateTime.Now;
		/// <summary>
		/// False once the timeout has passed.
		/// </summary>
		public bool isActive => timeLeft.TotalSeconds > 0;
		/// <summary>
		/// No role and no prepare stage gives PrepareWithoutRole, a role in the prepare stage gives
		/// PrepareWithRole, and a role outside it gives Main. No role during the prepare stage
		/// gives None.
		/// </summary>
		public ActionLeagueStates actionLeagueState
		{
			get
			{
				ActionLeagueStates result = ActionLeagueStates.None;
				if (!isIHaveRole && !isPrepareOfActionLeague)
				{
					result = ActionLeagueStates.PrepareWithoutRole;
				}
				else if (isIHaveRole && isPrepareOfActionLeague)
				{
					result = ActionLeagueStates.PrepareWithRole;
				}
				else if (isIHaveRole && !isPrepareOfActionLeague)
				{
					result = ActionLeagueStates.Main;
				}
				return result;
			}
		}
	}

	[Serializable]
	[DataContract]
	public class ActionLeagueCups
    {
        #region Server data
        [DataMember(Name = "name")]
        public string eventname;
		[DataMember]
		public int value;
        #endregion
    }

	[Serializable]
	[DataContract]
	public class RoleAchievingCounters
	{
        #region Server data
        [DataMember]
        public int id;
        [DataMember]
        public int count;
        #endregion
    }
}
