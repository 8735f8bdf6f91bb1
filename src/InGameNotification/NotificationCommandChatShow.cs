/*
 * When executed, copies the template chat model's two delays and sender onto the target model.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandChatShow : INotificationCommandChatShow<INotificationModelChat>, INotificationCommand<INotificationModelChat>
	{
		public NotificationCommandChatShow (INotificationModelChat model)
		{
			_model = model;
		}

		/// <summary>
		/// The fields are read from _model at call time, not when the command is constructed.
		/// </summary>
		public void Execute(INotificationModelChat model)
		{
			model.beforeShowingDelay = _model.beforeShowingDelay;
			model.sender = _model.sender;
			model.showingDelay = _model.showingDelay;
		}

		INotificationModelChat _model;
	}
}
