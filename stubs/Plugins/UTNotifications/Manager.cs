// Stands in for UTNotifications: notifications are allowed, registration gives a fixed token, scheduled ones are logged, no push arrives but the one the game is opened from.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UTNotifications
{
	public class Manager
	{
		public static Manager Instance { get; } = new Manager();

		public event Action<string, string> OnSendRegistrationId;
		public event Action<IList<ReceivedNotification>> OnNotificationsReceived;
		public event Action<ReceivedNotification> OnNotificationClicked;

		// The notification the device opened the game from, handed on at the next Initialize (set by the host from KISS_PUSH, or by a test).
		public static ReceivedNotification openedFrom;

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			foreach (Action<string, string> send in Live(OnSendRegistrationId))
			{
				send(string.Empty, "standin-push-token");
			}
			ReceivedNotification clicked = openedFrom;
			openedFrom = null;
			if (clicked != null)
			{
				foreach (Action<ReceivedNotification> click in Live(OnNotificationClicked))
				{
					click(clicked);
				}
			}
			return true;
		}

		// The handlers of objects that a former world destroyed are gone, as on a device.
		static IEnumerable<T> Live<T>(T handlers) where T : Delegate
		{
			return (handlers?.GetInvocationList() ?? new Delegate[0]).Where(h => !(h.Target is UnityEngine.Object o) || o).Cast<T>();
		}

		public bool NotificationsAllowed()
		{
			return true;
		}

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null, int badgeNumber = -1, ICollection buttons = null)
		{
			Debug.Log("UTNotifications: notification " + id + " \"" + title + "\" scheduled in " + triggerInSeconds + " s");
		}

		public void CancelNotification(int id)
		{
		}
	}

	public class ReceivedNotification
	{
		public readonly IDictionary<string, string> userData;

		public ReceivedNotification(IDictionary<string, string> userData)
		{
			this.userData = userData;
		}
	}
}
