using System.Collections.Generic;

using Newtonsoft.Json;

using Kiss.Player;

namespace Kiss.Room
{
    /// <summary>
    /// Tutorial data.
    /// </summary>
    public class TutorialData
    {
        /// <summary>
        /// List of bot players.
        /// </summary>
        [JsonProperty]
        public List<Profile> players;
        /// <summary>
        /// Current tutorial state.
        /// </summary>
        [JsonProperty]
        public TutorialStep state;
        /// <summary>
        /// The gift identifier for female.
        /// </summary>
        [JsonProperty("gift_id_female")]
        public uint giftIdFemale;
        /// <summary>
        /// The gift identifier for male.
        /// </summary>
        [JsonProperty("gift_id_male")]
        public uint giftIdMale;

        /// <summary>
        /// Coins reward.
        /// </summary>
        [JsonProperty("coins_count")]
        public int coinsCount;
        /// <summary>
        /// Coins icon URL.
        /// </summary>
        [JsonProperty("coins_icon_url")]
        public string coinsIconUrl;
    }
}
