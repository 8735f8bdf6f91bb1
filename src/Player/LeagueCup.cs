/*
 * A cup count per league, read by Json.NET with leagueId taken from the level key, copyable from
 * another cup or from its read-only view.
 */
using Newtonsoft.Json;
using Kiss.Basic;
using Kiss.Leagues;
using Kiss.Utils;
using System;

namespace Kiss.Player
{
    [Serializable]
	public class LeagueCup : ReadOnlyProvider<LeagueCupReadOnly>
	{
        [JsonProperty("level")]
        public uint leagueId;
        public uint count;

		public LeagueCup() {}
        public LeagueCup(LeagueCup other)
        {
            leagueId = other.leagueId;
            count = other.count;
        }

        /// <summary>
        /// Copies both values through the view's getters into a separate instance.
        /// </summary>
        public LeagueCup(LeagueCupReadOnly other)
        {
            leagueId = other.leagueId;
            count = other.count;
        }
	}

    public class LeagueCupReadOnly : ReadOnlyBase<LeagueCup>
    {
        public uint leagueId { get { return _object.leagueId; } }
        public uint count { get { return _object.count; } }
    }
}
