/*
 * Copies both delays, the gift count and id, the blacklist flag and the sender from a template
 * gift model, and leaves giftReceiver for NotificationCommandGift to set.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandGiftShow : INotificationCommandGiftShow<INotificationModelGift>, INotificationCommand<INotificationModelGift>
	{
		public NotificationCommandGiftShow (INotificationModelGift model)
		{
			_model = model;
		}

		/// <summary>
		/// The fields are read from _model when this runs.
		/// </summary>
		public void Execute(INotificationModelGift model)
		{
			model.beforeShowingDelay = _model.beforeShowingDelay;
			model.showingDelay = _model.showingDelay;
			model.giftCount = _model.giftCount;
			model.giftId = _model.giftId;
			model.isPlayerInBlackList = _model.isPlayerInBlackList;
			model.sender = _model.sender;
		}

		INotificationModelGift _model;
	}
}
