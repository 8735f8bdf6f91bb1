/*
 * Model interfaces, one per notification kind, all sharing the before-showing and showing delays
 * of the base. Kiss, message and gift carry a sender and a blacklist flag, and chat carries only
 * the sender. Mentor, role, album sticker, text and reward hold their own data: the mentor and
 * action count, the role image, the sticker name and icon URL, or the reward type and count.
 */
using Kiss.Player;
using Kiss.Room;
using UnityEngine;

namespace Kiss.InGameNotification
{
	public interface INotificationModelBase
	{
		float beforeShowingDelay { get; set; }
		float showingDelay { get; set; }
	}

	public interface INotificationModelKiss : INotificationModelBase
	{
		Profile sender { get; set; }
		bool isPlayerInBlackList { get; set; }
		PlayerAnswer partnerKissAnswer { get; set; }
		/// <summary>
		/// Only the kiss model holds a timer and the partner's answer.
		/// </summary>
		float timer { get; set; }
	}

	public interface INotificationModelMessage : INotificationModelBase
	{
		Profile sender { get; set; }
		string message { get; set; }
		bool isPlayerInBlackList { get; set; }
		bool isSending { get; set; }
	}

	public interface INotificationModelMentor : INotificationModelBase
	{
		Profile mentor { get; set; }
		int actionCount { get; set; }
	}

	public interface INotificationModelChat : INotificationModelBase
	{
		Profile sender { get; set; }
	}

	public interface INotificationModelGift : INotificationModelBase
	{
		Profile sender { get; set; }
		uint giftId { get; set; }
		uint giftCount { get; set; }
		bool isPlayerInBlackList { get; set; }
		/// <summary>
		/// The gift model also holds the RectTransform that receives the gift.
		/// </summary>
		RectTransform giftReceiver { get; set; }
	}

	public interface INotificationModelRole : INotificationModelBase
	{
		bool isActionLeagueButtonVisible { get; set; }
		SpriteRef roleImg { get; set; }
		string message { get; set; }
	}

	public interface INotificationModelAlbumSticker : INotificationModelBase
	{
		string stickerIconUrl { get; set; }
		string stickerName { get; set; }
	}

	public interface INotificationModelText : INotificationModelBase
	{
		string message { get; set; }
	}

	public interface INotificationModelReward : INotificationModelBase
	{
		ProductType rewardType { get; set; }
		uint count { get; set; }
	}
}
