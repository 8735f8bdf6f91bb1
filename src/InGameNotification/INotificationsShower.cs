/*
 * Hides whichever notification is currently shown for the given processor kind.
 */
namespace Kiss.InGameNotification
{
	public interface INotificationsShower
	{
		void HideCurrentlyShownedNotificationIn(CurrentProcessorType processorForHiding);
	}
}
