/*
 * Points the gift model's giftReceiver at the RectTransform given at construction, and the class
 * is visible only inside its assembly.
 */
namespace Kiss.InGameNotification
{
	class NotificationCommandGift : INotificationCommandGift<INotificationModelGift>, INotificationCommand<INotificationModelGift>
	{
		UnityEngine.RectTransform rectTransform;

		public NotificationCommandGift (UnityEngine.RectTransform rectTransform)
		{
			this.rectTransform = rectTransform;
		}

		public void Execute(INotificationModelGift model)
		{
			model.giftReceiver = rectTransform;
		}
	}
}
