/*
 * Data contract for sale status: an int for the magic box and one for each x2 sale (stickers,
 * league, clan league, contest), each read from snake_case keys.
 */
using System.Runtime.Serialization;

namespace Kiss.Sales {
    [DataContract]
    public class SalesStatus {
        [DataMember]
        public int magicbox;
        [DataMember(Name = "x2_stickers")]
        public int x2Stickers;
        [DataMember(Name = "x2_league")]
        public int x2League;
        [DataMember(Name = "x2_clan")]
        public int x2ClanLeague;
        [DataMember(Name = "x2_contest")]
        public int x2Contest;
    }
}
