/*
 * On each Execute, copies the blacklist flag, both delays, the sender, the message text and
 * isSending from a template message model onto the target.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandMessageShow : INotificationCommandMessageShow<INotificationModelMessage>, INotificationCommand<INotificationModelMessage>
	{
		public NotificationCommandMessageShow (INotificationModelMessage model)
		{
			_model = model;
		}

		/// <summary>
		/// The template is held by reference, so the values it has at call time are the ones
		/// copied.
		/// </summary>
		public void Execute(INotificationModelMessage model)
		{
			model.isPlayerInBlackList = _model.isPlayerInBlackList;
			model.beforeShowingDelay = _model.beforeShowingDelay;
			model.sender = _model.sender;
			model.showingDelay = _model.showingDelay;
			model.message = _model.message;
			model.isSending = _model.isSending;
		}

		INotificationModelMessage _model;
	}
}
