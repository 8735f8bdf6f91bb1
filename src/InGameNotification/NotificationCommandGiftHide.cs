/*
 * Execute leaves the gift model unchanged, but the invoker still raises onUpdated with it.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandGiftHide : INotificationCommandGiftHide<INotificationModelGift>, INotificationCommand<INotificationModelGift>
	{
		public void Execute(INotificationModelGift model)
		{
		}
	}
}
