/*
 * Whenever executed, copies both delays, the count and rewardType from a template reward model
 * onto the target model.
 */
namespace Kiss.InGameNotification
{
	public class NotificationCommandRewardShow : INotificationCommandRewardShow<INotificationModelReward>, INotificationCommand<INotificationModelReward>
	{
		public NotificationCommandRewardShow (INotificationModelReward model)
		{
			_model = model;
		}

		/// <summary>
		/// The values come from _model as it is at call time.
		/// </summary>
		public void Execute(INotificationModelReward model)
		{
			model.beforeShowingDelay = _model.beforeShowingDelay;
			model.showingDelay = _model.showingDelay;
			model.count = _model.count;
			model.rewardType = _model.rewardType;
		}

		INotificationModelReward _model;
	}
}
