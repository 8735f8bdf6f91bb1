/*
 * Data contract for the user's status as the server sends it: room id, money, guest count, room
 * state, VIP and super VIP flags with their finish times, and unread message counts.
 */
using Kiss.Network;
using Kiss.Player;
using System.Runtime.Serialization;

/*
	Generated with linq2json.
	WARNING: all changes in this file will be lost!
*/
namespace Kiss.Network
{
	[DataContract]
	public class ServerResponseUserStatus
	{
		[DataMember]
		public int roomId;
		[DataMember]
		public uint money;
		[DataMember]
		public uint guestCount;
		[DataMember]
		public RoomStatus state;
		[DataMember]
		public bool vip;
		/// <summary>
		/// Members without a Name are matched by their field name; these use the snake_case keys
		/// given.
		/// </summary>
		[DataMember(Name = "vip_finish_time")]
		public ulong vipFinishTime;
		[DataMember(Name = "super_vip")]
		public bool superVip;
		[DataMember(Name = "super_vip_finish_time")]
		public ulong superVipFinishTime;
		[DataMember(Name = "total_unreaded_message_count")]
		public int totalUnreadedMessageCount;
		[DataMember(Name = "total_unreaded_message_count_ward")]
		public int totalUnreadedMessageCountWard;
	}
}
