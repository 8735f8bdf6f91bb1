// Stands in for UTNotifications: notifications are allowed, registration gives a fixed token, scheduled ones are logged, no push ever arrives.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
	public class Manager
	{
		public static Manager Instance { get; } = new Manager();

		public event Action<string, string> OnSendRegistrationId;
		public event Action<IList<ReceivedNotification>> OnNotificationsReceived;
		public event Action<ReceivedNotification> OnNotificationClicked;

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			OnSendRegistrationId?.Invoke(string.Empty, "standin-push-token");
			return true;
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
