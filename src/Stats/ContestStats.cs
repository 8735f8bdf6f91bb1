/*
 * Holds a contest, its ranked users and the player's contest rewards, all parsed from JSON tokens
 * and exposed through read-only wrappers. UpdateFromJson overwrites only the sections present in a
 * token, so a partial update keeps the other sections. Contest prizes can be flattened into
 * expiring goods (frames, hats and icons) through GetAllGoods. Whether a contest is active is
 * judged against the local clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kiss.Player;
using Kiss.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kiss.Stats
{
	[Serializable]
	public class ContestStats
	{
		[JsonProperty] public Contest contest { get; private set; }

		[JsonProperty] public List<ContestUser> users { get; private set; }
		
		[JsonProperty] 
		public List<ContestReward> rewards { get; private set; }

		public Action onRewardChanged;

		/// <summary>
		/// Each of the keys "contest", "users" and "rewards" is optional; a missing key keeps the
		/// previous value, which is null on a fresh instance. data itself must not be null, because
		/// indexing it would throw.
		/// </summary>
		public void UpdateFromJson(JToken data)
		{
			var contestData = data["contest"];
			if (contestData != null)
				contest = contestData.ToObject<Contest>();

			var usersData = data["users"];
			if (usersData != null)
				users = usersData.ToObject<List<ContestUser>>();

			var rewardsData = data["rewards"];
			if (rewardsData != null)
				rewards = rewardsData.ToObject<List<ContestReward>>();
		}

		/// <summary>
		/// False while no contest has been loaded.
		/// </summary>
		public bool isActive
		{
			get { return contest != null && contest.isActive; }
		}

		public ContestStats()
		{
		}

		public ContestStats(JToken data)
		{
			UpdateFromJson(data);
		}
	}

	public class ContestStatsReadOnly
	{
		ContestStats _contestStats;

		public ContestStatsReadOnly(ContestStats contestStats)
		{
			_contestStats = contestStats;
		}

		public Action onRewardChanged
		{
			get { return _contestStats.onRewardChanged; }
			set { _contestStats.onRewardChanged = value; }
		}

		public Contest contest => _contestStats.contest;

		/// <summary>
		/// Each read builds a new list of wrappers, so changes made to the returned list do not
		/// reach the stats.
		/// </summary>
		public List<ContestUserReadOnly> users => _contestStats.users.Select(user => new ContestUserReadOnly(user)).ToList();

		public List<ContestReward> rewards => _contestStats.rewards;

		public bool isActive => _contestStats.isActive;
	}

	[Serializable]
	public class Contest
	{
		[JsonProperty] public string id { get; private set; }

		[JsonProperty] public string name { get; private set; }

		[JsonProperty] public uint limit { get; private set; }

		[JsonProperty] public List<ContestPrizes> rewards { get; private set; }

		[JsonProperty("finish_time")] public ulong finishTime { get; private set; }

		[JsonProperty("is_prepare")] public bool isPrepare { get; private set; }

		[JsonProperty("action_prepare_tour_finished_notified")]
		public bool isActionPrepareTourFinishedNotified { get; private set; }

		/// <summary>
		/// True only while the converted finish time is strictly later than the local DateTime.Now.
		/// </summary>
		public bool isActive
		{
			get { return DateUtils.ConvertToDateTime(finishTime).CompareTo(System.DateTime.Now) > 0; }
		}
	}

	[Serializable]
	public class ContestPrizes : Basic.Prizes
	{
		[JsonProperty("collection_gifts")] public List<Basic.GiftPack> collectionGifts { get; private set; }

		[JsonProperty] public List<ContestHats> hats { get; private set; }
		
		[JsonProperty] public List<ContestIcons> icons { get; private set; }
		
		[JsonProperty] public ContestFrame frame { get; private set; }

		/// <summary>
		/// Empty only when the base prizes are empty and no collection gifts, hats, icons or frame
		/// are present; null lists count as empty.
		/// </summary>
		public bool isEmpty
		{
			get
			{
				return base.isEmpty && (collectionGifts == null || collectionGifts.Count == 0) && (hats == null || hats.Count == 0) && (icons == null || icons.Count == 0) 
				                    && frame == null;
			}
		}
		
		/// <summary>
		/// Goods are added in a fixed order: the frame first, then hats, then icons. A frame is
		/// skipped when it is missing or its id is 0. Hat ids are used as given, while frame and
		/// icon ids are converted to strings.
		/// </summary>
		public List<Artifacts.ExpiredGood> GetAllGoods()
		{
			List<Artifacts.ExpiredGood> allGoods = new List<Artifacts.ExpiredGood>();

			if (frame != null && frame.id != 0)
				allGoods.Add(new Artifacts.ExpiredGood(new Artifacts.EstimatedGood
				{
					id = frame.id.ToString(),
					type = Artifacts.Artifact.Type.Frames,
					estimate = frame.duration
				}, (uint)frame.level));

			if (hats != null)
				hats.ForEach(x => allGoods.Add(new Artifacts.ExpiredGood(new Artifacts.EstimatedGood
				{
					id = x.id,
					type = Artifacts.Artifact.Type.Hats,
					estimate = x.duration
				}, (uint)x.level)));
			
			if (icons != null)
				icons.ForEach(x => allGoods.Add(new Artifacts.ExpiredGood(new Artifacts.EstimatedGood
				{
					id = x.id.ToString(),
					type = Artifacts.Artifact.Type.Icons,
					estimate = x.duration
				}, (uint)x.level)));

			return allGoods;
		}
	}

	[Serializable]
	public class ContestHats
	{
		[JsonProperty] public string id;

		[JsonProperty] public ulong category;

		[JsonProperty] public long duration;

		[JsonProperty] public int level;
	}

	[Serializable]
	public class ContestIcons
	{
		[JsonProperty] public ulong id;

		[JsonProperty] public string sex;

		[JsonProperty] public long duration;

		[JsonProperty] public int level;
	}

	[Serializable]
	public class ContestFrame
	{
		[JsonProperty] public int id;

		[JsonProperty] public int level;

		[JsonProperty] public long duration;
	}

	[Serializable]
	public class ContestReward
	{
		[JsonProperty("contest_id")] public string contestId { get; private set; }

		[JsonProperty("contest_code")] public string contestCode { get; private set; }

		[JsonProperty] public ContestPrizes rewards { get; private set; }

		/// <summary>
		/// Two rewards count as equal when their contest codes match; contestId and the prizes are
		/// not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			var reward = obj as ContestReward;
			if (reward == null)
				return false;

			return contestCode == reward.contestCode;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}

	[Serializable]
	public class ContestUser
	{
		[JsonProperty] public Profile user { get; private set; }

		[JsonProperty] public uint place { get; private set; }
	}

	public class ContestUserReadOnly
	{
		ContestUser _contestUser;

		public ContestUserReadOnly(ContestUser contestUser)
		{
			_contestUser = contestUser;
		}

		public Kiss.Player.ProfileReadOnly user
		{
			get { return _contestUser.user.readOnly; }
		}

		public uint place
		{
			get { return _contestUser.place; }
		}
	}

	/// <summary>
	/// Plain holder for one subgroup's prizes, place and users.
	/// </summary>
	public class ContestSubgroup
	{
		public ContestPrizes rewards;
		public int place;
		public List<ContestUserReadOnly> users = new List<ContestUserReadOnly>();
	}

	public class ContestSubgroupReadOnly
	{
		private ContestSubgroup _subgroup;

		public ContestSubgroupReadOnly(ContestSubgroup subgroup)
		{
			_subgroup = subgroup;
		}

		/// <summary>
		/// Returns the subgroup's live list, not a copy.
		/// </summary>
		public List<ContestUserReadOnly> users
		{
			get { return _subgroup.users; }
		}

		public ContestPrizes rewards
		{
			get { return _subgroup.rewards; }
		}

		public int place
		{
			get { return _subgroup.place; }
		}
	}
}
