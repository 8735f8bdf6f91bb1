/*
 * When executed, copies both delays and the mentor from a template mentor model onto the target
 * model, reading the template at that moment.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandMentorShow : INotificationCommandActionShow<INotificationModelMentor>, INotificationCommand<INotificationModelMentor>
	{
		public NotificationCommandMentorShow (INotificationModelMentor model)
		{
			_model = model;
		}

		public void Execute(INotificationModelMentor model)
		{
			model.beforeShowingDelay = _model.beforeShowingDelay;
			model.showingDelay = _model.showingDelay;
			model.mentor = _model.mentor;
		}

		INotificationModelMentor _model;
	}
}
