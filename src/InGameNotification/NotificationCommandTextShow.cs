/*
 * When executed, copies both delays and the message from a template text model onto the target
 * model.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandTextShow : INotificationCommandTextShow<INotificationModelText>, INotificationCommand<INotificationModelText>
	{
		public NotificationCommandTextShow (INotificationModelText model)
		{
			_model = model;
		}

		/// <summary>
		/// Reads _model at call time.
		/// </summary>
		public void Execute(INotificationModelText model)
		{
			model.beforeShowingDelay = _model.beforeShowingDelay;
			model.showingDelay = _model.showingDelay;
			model.message = _model.message;
		}

		INotificationModelText _model;
	}
}
