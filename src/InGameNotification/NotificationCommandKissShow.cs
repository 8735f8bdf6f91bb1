/*
 * Copies the blacklist flag, partner answer, sender and both delays from a template kiss model,
 * and leaves timer for NotificationCommandTimer to set.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandKissShow : INotificationCommandKissShow<INotificationModelKiss>, INotificationCommand<INotificationModelKiss>
	{
		public NotificationCommandKissShow(INotificationModelKiss model)
		{
			_model = model;
		}

		/// <summary>
		/// This constructor leaves _model null, and Execute reads it, so executing the command
		/// relies on the model-taking constructor.
		/// </summary>
		public NotificationCommandKissShow()
		{
		}

		public void Execute(INotificationModelKiss model)
		{
			model.isPlayerInBlackList = _model.isPlayerInBlackList;
			model.partnerKissAnswer = _model.partnerKissAnswer;
			model.sender = _model.sender;
			model.showingDelay = _model.showingDelay;
			model.beforeShowingDelay = _model.beforeShowingDelay;
		}

		INotificationModelKiss _model;
	}
}
