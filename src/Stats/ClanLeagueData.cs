/*
 * Holds a clan's league state on the client: league id, remaining time, status, score, group
 * standings and unclaimed rewards. This state is filled either from a pushed state object or from
 * a backend league request. Every assignment to the remaining time restarts a countdown coroutine,
 * which moves an active league to waitingResults when it runs out. Status changes, pushed rewards
 * and reward claims all raise statusChanged, which the read-only view passes through to
 * subscribers. SetupDependencies must run before loading or claiming, because those steps use the
 * backend connection, the player stats and the reward list that it sets up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Kiss.Leagues;
using Kiss.Network;
using Kiss.Network.Events;
using Kiss.Utils;
using Newtonsoft.Json;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Stats
{
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class ClanLeagueData : ReadOnlyProvider<ClanLeagueReadOnly>
	{
		public ServerSyncValue<float> score = new ServerSyncValue<float>();
		[System.Runtime.Serialization.IgnoreDataMember] public Action statusChanged;
		private BackendConnection _backendConnection;
		private PlayerStats _playerStats;
		private ClanLeagueStatus _status;
		/// <summary>
		/// Handle of the running countdown; it is kept so that the next timeLeft assignment can
		/// stop the old countdown before starting a new one, leaving a single countdown alive per
		/// instance.
		/// </summary>
		private Coroutine _finishLeagueTimerCoroutine;
		private ulong _timeLeft;

		[System.Runtime.Serialization.DataMember(Name = "league_id")]
		public uint leagueId { get; private set; }

		[System.Runtime.Serialization.DataMember(Name = "time_left")]
		public ulong timeLeft
		{
			get { return _timeLeft; }
			// Runs on every assignment, including deserialization, PopulateState and UpdateData,
			// so the countdown restarts from the new value even when the value has not changed.
			private set
			{
				_timeLeft = value;
				if (_finishLeagueTimerCoroutine != null)
					CoroutinesHost.StopCoroutine(_finishLeagueTimerCoroutine);
				_finishLeagueTimerCoroutine = CoroutinesHost.StartCoroutine(FinishLeagueTimer());
			}
		}

		[System.Runtime.Serialization.DataMember]
		public ClanLeagueStatus status
		{
			get { return _status; }
			// Raises statusChanged on every assignment, even when the new status equals the
			// current one.
			private set
			{
				_status = value;
				
				if (statusChanged != null) 
					statusChanged();
			}
		}

		/// <summary>
		/// Exposes the wrapped score to serialization as a plain float under the "score" member;
		/// setting it replaces the whole ServerSyncValue with a new instance.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name = "score")]
		private float scoreSerializing
		{
			get { return score.value; }
			set { score = new ServerSyncValue<float>(value); }
		}

		[System.Runtime.Serialization.DataMember]
		public List<ClanLeagueGroup> group { get; private set; }

		[System.Runtime.Serialization.IgnoreDataMember]
		public List<ClanLeagueRewards> clanLeagueRewards { get; private set; }

		/// <summary>
		/// Copies id, time, status and score from a pushed state and leaves group untouched. Null
		/// input is ignored. Because timeLeft is set before status, the countdown has already
		/// restarted when statusChanged listeners run.
		/// </summary>
		public void PopulateState(ClanLeagueState clanLeagueState)
		{
			if (clanLeagueState == null)
				return;

			leagueId = clanLeagueState.leagueId;
			timeLeft = clanLeagueState.timeLeft;
			status = clanLeagueState.status;
			scoreSerializing = clanLeagueState.score;
		}
		
		/// <summary>
		/// Replaces the reward list wholesale; null input becomes an empty list, so
		/// clanLeagueRewards is not null after this call.
		/// </summary>
		public void PopulateRewards(List<ClanLeagueRewards> clanLeagueRewards)
		{
			if (clanLeagueRewards != null)
				this.clanLeagueRewards = clanLeagueRewards;
			else
				this.clanLeagueRewards = new List<ClanLeagueRewards>();
		}

		/// <summary>
		/// Unlike PopulateState, this also replaces group with the other instance's list; the list
		/// is shared with that instance, not copied.
		/// </summary>
		public void UpdateData(ClanLeagueData data)
		{
			if (data == null)
				return;

			leagueId = data.leagueId;
			timeLeft = data.timeLeft;
			status = data.status;
			scoreSerializing = (float) data.score;
			group = data.group;
		}
		
		public void SetNewStatus(ClanLeagueStatus newStatus)
		{
			status = newStatus;
		}

		/// <summary>
		/// Creates an empty reward list and subscribes OnLeagueRewardReceived to backend reward
		/// events; rewards gathered before this call are discarded.
		/// </summary>
		public void SetupDependencies(BackendConnection backendConnection, PlayerStats playerStats)
		{
			_backendConnection = backendConnection;
			_playerStats = playerStats;
			
			clanLeagueRewards = new List<ClanLeagueRewards>();
			BackendConnection.AddEventsListener<ClanLeagueRewardEvent>(OnLeagueRewardReceived);
		}

		/// <summary>
		/// Gives 90% of the parent progress to the request. On success the JSON result is
		/// deserialized into a temporary ClanLeagueData and merged through UpdateData. On failure,
		/// or when deserialization yields null, the current data stays unchanged.
		/// </summary>
		public IEnumerator LoadClubLeague(ProgressState state)
		{
			var requestState = state.SeparateSubProgressWithResult<Newtonsoft.Json.Linq.JObject>(0.9f);

			yield return requestState.SafeContinue(_backendConnection.SendServerRequestAsync<ClanGetLeagueRequest, Newtonsoft.Json.Linq.JObject>(requestState, new ClanGetLeagueRequest { }));

			if (requestState.isSuccess)
			{
				ClanLeagueData newData = requestState.result.ToObject<ClanLeagueData>();
				if (newData != null)
					UpdateData(newData);
			}

			// Completes the sub-progress whether the request succeeded or not, so the parent
			// progress can move on.
			requestState.Complete();
		}
		
		/// <summary>
		/// Starts the claim coroutine on the shared coroutine host with its own fresh
		/// ProgressState, so callers cannot wait for it or observe its outcome.
		/// </summary>
		public void GetAndAcceptRewards(uint leagueId)
		{
			CoroutinesHost.StartCoroutine(GetAndAcceptRewards(new ProgressState(),leagueId));
		}

		/// <summary>
		/// Counts down whole seconds from timeLeft. For example, 3 waits about three seconds (3, 2,
		/// 1, then 0), while 0 checks at once. Only an active league is moved to waitingResults;
		/// any other status is kept.
		/// </summary>
		private IEnumerator FinishLeagueTimer()
		{
			float timeout = timeLeft;
			while (timeout > 0)
			{
				yield return new WaitForSeconds(1);
				timeout--;
			}
			if (status == ClanLeagueStatus.active)
				SetNewStatus(ClanLeagueStatus.waitingResults);
		}

		/// <summary>
		/// The matching reward is removed and its prizes are granted locally, and listeners are
		/// notified, all before the server request is sent. A failed request only logs an error,
		/// and the local grant stays. When no reward matches, nothing is granted, but the prize
		/// request is still sent.
		/// </summary>
		private IEnumerator GetAndAcceptRewards(ProgressState state, uint leagueId)
		{
			ClanLeagueRewards reward = clanLeagueRewards.Find(x => x.LeagueRewardsLevel.leagueId == leagueId);
			if (reward != null)
			{
				clanLeagueRewards.Remove(reward);
				_playerStats.AddPrizes(reward.prizes);
			}
			if (statusChanged != null)
				statusChanged();

			ProgressWithResultState<Newtonsoft.Json.Linq.JObject> requestState = new ProgressWithResultState<Newtonsoft.Json.Linq.JObject>();
			yield return state.SafeContinue(_backendConnection.SendServerRequestAsync<ClanGetPrizeRequest, Newtonsoft.Json.Linq.JObject>(requestState, new ClanGetPrizeRequest { leagueId = leagueId }));
			if (requestState.isFailed)
				Debug.LogError("Failed GetAndAcceptRewards in clan league");
		}

		/// <summary>
		/// Appends each pushed reward without any duplicate check and then notifies listeners; an
		/// event with null data or a null reward is logged and dropped.
		/// </summary>
		private void OnLeagueRewardReceived(ClanLeagueRewardEvent data)
		{
			if (data == null || data.leagueReward == null)
			{
				Debug.LogError("ClanLeague:OnLeagueRewardReceived: data or data.leagueReward is null");
				return;
			}

			if (clanLeagueRewards == null)
				clanLeagueRewards = new List<ClanLeagueRewards>();

			clanLeagueRewards.Add(data.leagueReward);
			
			if (statusChanged != null)
				statusChanged();
		}
	}

	/// <summary>
	/// One subgroup of the league, holding its list of clans.
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class ClanLeagueGroup
	{
		[System.Runtime.Serialization.DataMember]
		public List<Clan> clans { get; private set; }
		[System.Runtime.Serialization.DataMember]
		public int subgroupId { get; private set; }
	}

	/// <summary>
	/// One clan's row in a subgroup: its place, its clan details and the value sent as "changing".
	/// </summary>
	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class Clan
	{
		[System.Runtime.Serialization.DataMember]
		public int place { get; private set; }
		[System.Runtime.Serialization.DataMember(Name = "clan")]
		public ClanInfo clanInfo { get; private set; }
		[System.Runtime.Serialization.DataMember]
		public int changing { get; private set; }
	}

	[Serializable]
	[System.Runtime.Serialization.DataContract]
	public class ClanInfo
	{
		[System.Runtime.Serialization.DataMember]
		public ulong id { get; private set; }
		[System.Runtime.Serialization.DataMember]
		public string name { get; private set; }
		[System.Runtime.Serialization.DataMember]
		public string description { get; private set; }
		[System.Runtime.Serialization.DataMember]
		public int icon { get; private set; }
		[System.Runtime.Serialization.DataMember(Name = "users_count")]
		public int usersCount { get; private set; }
		[System.Runtime.Serialization.DataMember]
		public int points { get; private set; }
		[System.Runtime.Serialization.DataMember(Name = "is_closed")]
		public bool isClosed { get; private set; }
	}

	/// <summary>
	/// Read-only view whose every member forwards to the wrapped ClanLeagueData.
	/// </summary>
	public class ClanLeagueReadOnly : ReadOnlyBase<ClanLeagueData>
	{
		public uint leagueId
		{
			get { return _object.leagueId; }
		}

		public ulong timeLeft
		{
			get { return _object.timeLeft; }
		}

		public ClanLeagueStatus status
		{
			get { return _object.status; }
		}

		public float score
		{
			get { return (float) _object.score; }
		}

		/// <summary>
		/// Assigning with = replaces any score handler already attached; += goes through get and
		/// then set, so it adds to the existing handler.
		/// </summary>
		public Action<float> scoreUpdated
		{
			get { return _object.score.onChanged; }
			set { _object.score.onChanged = value; }
		}

		/// <summary>
		/// Builds a new read-only wrapper collection on each read from the current reward list.
		/// </summary>
		public System.Collections.ObjectModel.ReadOnlyCollection<ClanLeagueRewardsReadOnly> clanLeagueRewards
		{
			get { return GetReadOnlyCollection<ClanLeagueRewards, ClanLeagueRewardsReadOnly>(_object.clanLeagueRewards); }
		}

		/// <summary>
		/// Reads and writes the same delegate field as the data object, so assigning here replaces
		/// all existing status listeners.
		/// </summary>
		public Action statusChanged
		{
			get { return _object.statusChanged; }
			set { _object.statusChanged = value; }
		}
	}
}
