/*
 * Copies both delays, the league button visibility flag, roleImg and message from a template role
 * model onto the target model.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandRoleShow : INotificationCommandRoleShow<INotificationModelRole>, INotificationCommand<INotificationModelRole>
	{
		public NotificationCommandRoleShow (INotificationModelRole model)
		{
			_model = model;
		}

		/// <summary>
		/// The template fields are read when Execute runs.
		/// </summary>
		public void Execute(INotificationModelRole model)
		{
			model.beforeShowingDelay = _model.beforeShowingDelay;
			model.isActionLeagueButtonVisible = _model.isActionLeagueButtonVisible;
			model.roleImg = _model.roleImg;
			model.message = _model.message;
			model.showingDelay = _model.showingDelay;
		}

		INotificationModelRole _model;
	}
}
