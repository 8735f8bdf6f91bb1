/*
 * Writes a stored PlayerAnswer into partnerKissAnswer, and since NotificationCommandKissShow also
 * copies that field, whichever runs later wins.
 */
using Kiss.Room;

namespace Kiss.InGameNotification
{
	public class NotificationCommandKissPartnerAnswer : INotificationCommandKissPartnerAnswer<INotificationModelKiss>, INotificationCommand<INotificationModelKiss>
	{
		public NotificationCommandKissPartnerAnswer (PlayerAnswer answer)
		{
			_answer = answer;
		}

		public void Execute(INotificationModelKiss model)
		{
			model.partnerKissAnswer = _answer;
		}

		PlayerAnswer _answer;
	}
}
