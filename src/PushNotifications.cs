/*
 * Wraps the UTNotifications manager for the game: it initializes the manager, reports the
 * registration token to the backend, turns received and clicked notifications into statistics, and
 * schedules local notifications. Scheduled entries are kept in memory as id/time pairs and
 * mirrored to a JSON file in the persistent data folder. That file is loaded and pruned of past
 * entries on Awake and rewritten after each schedule call. SetupDependencies must run before a
 * registration token arrives, since SendRegistrationId reads the backend connection. InitEvents
 * hooks the manager's callbacks, and InitializePush may start a coroutine that polls for the
 * permission for up to a minute.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UTNotifications;
using Kiss.Network;
using Mellemex.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Kiss.UI;
using Kiss.UI.Dialogs;
using Facebook.Unity;
using Kiss.Utils;

namespace Kiss
{
	/// <summary>
	/// Reached through SingletonMonoBehaviour; Unity calls Awake, OnApplicationFocus and
	/// OnApplicationPause on this single component.
	/// </summary>
	public class PushNotifications : SingletonMonoBehaviour<PushNotifications>
	{
		/// <summary>
		/// When true, scheduling, duplicates and received or clicked notifications are written to
		/// the Unity log, and SendToken logs the token itself.
		/// </summary>
		public bool verboseLogging = true;

		/// <summary>
		/// Set by SetupDependencies; used only to send the token and to wait for a connection.
		/// </summary>
		BackendConnection _backendConnection;

		/// <summary>
		/// In-memory mirror of the cache file; each entry pairs the stored id with the fire time.
		/// Prefixed ids end in the native notification id.
		/// </summary>
		List<ScheduledNotification> _scheduledNotifications = new List<ScheduledNotification>();

		/// <summary>
		/// Hours the permission prompts stay suppressed after iOSPopupsCooldownStart.
		/// </summary>
		const int _cooldownPushInHours = 24;
		/// <summary>
		/// Seconds between permission checks; with _checkCount of 20 the poll lasts at most 60
		/// seconds.
		/// </summary>
		const int _checkInterval = 3;
		const int _checkCount = 20;
		/// <summary>
		/// Seconds within which a second ScheduleNotification call with the same id counts as a
		/// duplicate, i.e. 20 minutes.
		/// </summary>
		const float _scheduledNotificationsRangeThreshold = 1200f;
		const string _scheduledNotificationCacheFile = "scheduledNotifications.json";
		/// <summary>
		/// Kept in memory only, so the retention statistic can be sent again after the app
		/// restarts.
		/// </summary>
		bool is18HoursRetentionStatisticSended;

		/// <summary>
		/// Raised with the whole batch before statistics are sent for each item.
		/// </summary>
		public event Action<IList<ReceivedNotification>> onPushReceived;
		public event Action<ReceivedNotification> onPushClicked;
		/// <summary>
		/// Raised right after the manager initializes and again when the permission poll first sees
		/// notifications allowed.
		/// </summary>
		public event Action onInitialized;

		#region public methods

		public void SetupDependencies(BackendConnection backendConnection)
		{
			_backendConnection = backendConnection;
		}

		/// <summary>
		/// Each call adds another set of handlers to the manager, so calling it twice doubles every
		/// callback.
		/// </summary>
		public void InitEvents()
		{
			Manager.Instance.OnSendRegistrationId += SendRegistrationId;
			Manager.Instance.OnNotificationsReceived += OnNotificationsReceived;
			Manager.Instance.OnNotificationClicked += OnNotificationClicked;
		}

		/// <summary>
		/// Passes true, so the manager is initialized but no permission poll starts.
		/// </summary>
		public void CheckInitialization()
		{
			InitializePush (true);
		}

		/// <summary>
		/// onInitialized fires before any permission is known; with userAccesGranted false a
		/// coroutine then polls NotificationsAllowed and records the grant in PlayerPrefs.
		/// </summary>
		public void InitializePush(bool userAccesGranted = false)
		{
            Manager.Instance.Initialize(true, 0, false);
            if (onInitialized != null) onInitialized();

			if (userAccesGranted)
				return;
		
            StartCoroutine(RepeatingIOSCheckAccess());
		}

        /// <summary>
        /// While the cooldown is inactive, a user who once granted access but now has notifications
        /// disabled gets the petition dialog. A user who never granted gets PushNotificationsDialog
        /// while the pushRequestPopupShown pref is 0, otherwise the petition dialog. This method
        /// neither sets that pref nor starts the cooldown.
        /// </summary>
        public void CheckIosDialogs()
        {
            if (PlayerPrefs.GetInt(PlayerPrefsKeys.pushAccessGranted, 0) == 1 && !Manager.Instance.NotificationsAllowed() && !IsIOSPopupsCooldownActive())
            {
                SingletonMonoBehaviour<KissUI>.instance.ShowPushPetitionDialog();
            }
            else if(!IsIOSPopupsCooldownActive() && PlayerPrefs.GetInt(PlayerPrefsKeys.pushAccessGranted, 0) != 1)
            {
                if(PlayerPrefs.GetInt(PlayerPrefsKeys.pushRequestPopupShown, 0) == 0)
                    SingletonMonoBehaviour<UIManager>.instance.ShowDialog<PushNotificationsDialog>();
                else
                    SingletonMonoBehaviour<KissUI>.instance.ShowPushPetitionDialog();
            }
        }

        /// <summary>
        /// Cancels native notifications whose stored id is the prefix followed by an integer and
        /// drops them from the list. The file is not rewritten here; ScheduleNotificationWithPrefix
        /// saves right after calling this. Example: prefix "bonus" and stored id "bonus-4821"
        /// cancel native id -4821.
        /// </summary>
        public void UnScheduleAndDeleteNotificationByPrefix(string prefix)
        {
            List<ScheduledNotification> notifications = GetNotificationsIdBeginsWithPrefix(prefix);
            foreach (var notification in notifications)
            {
                string pureId = notification.id.Substring(prefix.Length);
                int id;
                if (!int.TryParse(pureId, out id))
                    continue;
                
                Manager.Instance.CancelNotification(id);
                // The loop walks the separate list from GetNotificationsIdBeginsWithPrefix, so
                // removing from _scheduledNotifications does not disturb the enumeration.
                _scheduledNotifications.Remove(notification);
            }
        }

        /// <summary>
        /// Keeps at most one pending notification per prefix by cancelling earlier ones first. It
        /// then schedules under a random native id and records prefix plus that id, so the
        /// notification can be cancelled later.
        /// </summary>
        public void ScheduleNotificationWithPrefix(string prefix, DateTime time, string title, string text,
            IDictionary<string, string> userData)
        {
            UnScheduleAndDeleteNotificationByPrefix(prefix);
            int id = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
            // Delay is whole seconds from now, truncated; e.g. a time 90.7 seconds ahead gives 90.
            Manager.Instance.ScheduleNotification((int) (time - DateTime.Now).TotalSeconds,
                title, text, id,
                userData, "kiss",
                -1, null);
            
            _scheduledNotifications.Add(new ScheduledNotification {id = prefix + id.ToString(), time = time});
            SaveScheduledNotifications();
            
            if (verboseLogging)
                Debug.Log("Notification " + prefix + "on " + time + " scheduled!");
        }
        
		/// <summary>
		/// Skips the call when an entry with the same id is within 1200 seconds of the requested
		/// time. With an entry at 10:00, a call for 10:15 (900 s apart) is ignored and one for
		/// 10:25 (1500 s) is scheduled. The native id is random and not recorded; the list keeps
		/// only the caller's id for this check.
		/// </summary>
		public void ScheduleNotification(string id, DateTime time, string title, string text, IDictionary<string, string> userData)
		{
		    if (_scheduledNotifications.Find(x => x.id == id && Mathf.Abs((float)(x.time - time).TotalSeconds) < _scheduledNotificationsRangeThreshold) != null)
		    {
		        if (verboseLogging)
		            Debug.Log("Notification " + id + "on " + time + " already scheduled!");
		        return;
		    }
            Manager.Instance.ScheduleNotification((int) (time - DateTime.Now).TotalSeconds,
                title, text, UnityEngine.Random.Range(int.MinValue, int.MaxValue),
                userData, "kiss",
                -1, null);
            
            _scheduledNotifications.Add(new ScheduledNotification {id = id, time = time});
            SaveScheduledNotifications();
            
            if (verboseLogging)
			    Debug.Log("Notification " + id + "on " + time + " scheduled!");
		}

        /// <summary>
        /// Stores now plus 24 hours as a Unix timestamp string; IsIOSPopupsCooldownActive reports
        /// true until that moment passes, which keeps CheckIosDialogs from showing anything.
        /// </summary>
        public void iOSPopupsCooldownStart()
        {
            ulong newRepeatCooldownTime = DateUtils.ConvertToUnixTimestamp(DateTime.Now.AddHours(_cooldownPushInHours));
            PlayerPrefs.SetString(PlayerPrefsKeys.pushRepeatTime, newRepeatCooldownTime.ToString());
        }

        #endregion


        #region private methods

        /// <summary>
        /// Returns entries whose id is the prefix followed by text that parses as int. The length
        /// check skips an id equal to the prefix alone, and null or empty ids are skipped too.
        /// </summary>
        private List<ScheduledNotification> GetNotificationsIdBeginsWithPrefix(string prefix)
        {
            List<ScheduledNotification> result = new List<ScheduledNotification>();
            foreach (var notification in _scheduledNotifications)
            {
                if (string.IsNullOrEmpty(notification.id))
                    continue;

                if (notification.id.Length > prefix.Length)
                {
                    string pref = notification.id.Substring(0, prefix.Length);
                    if (pref != prefix)
                        continue;
                    
                    string id = notification.id.Substring(prefix.Length);
                    int num;
                    if (!int.TryParse(id, out num))
                        continue;

                    result.Add(notification);
                }
            }
            return result;
        }

        /// <summary>
        /// LoadScheduledNotifications runs second, so the list left in memory is the file's
        /// contents with past entries removed, replacing what Send18HoursRetentionStatistic
        /// assigned.
        /// </summary>
        private void Awake()
        {
            base.Awake();

            Send18HoursRetentionStatistic();
            LoadScheduledNotifications();
        }

        /// <summary>
        /// The token is saved first because SendToken reads it from PlayerPrefs, whether it runs
        /// now or on a later connection.
        /// </summary>
        private void SendRegistrationId(string noUseInGcm, string registrationId)
        {
            PlayerPrefs.SetString(PlayerPrefsKeys.pushToken, registrationId);

            if (_backendConnection.currentState == BackendConnection.State.Connected)
            {
                SendToken();
            }
            else
            {
                // The handler stays subscribed, so SendToken also runs on each later onConnected
                // event.
                _backendConnection.onConnected += SendToken;
            }
        }

		void OnNotificationsReceived(IList<ReceivedNotification> receivedNotifications)
		{
            if (onPushReceived != null)
                onPushReceived(receivedNotifications);

			foreach (var notification in receivedNotifications)
			{
				if (notification != null && notification.userData != null)
				{
					// The presence of the is_offline key, not its value, marks a local
					// notification; notifications without a type key send no statistic.
					bool isOffline = notification.userData.ContainsKey("is_offline");
                    string type = string.Empty;
                    if (notification.userData.TryGetValue("type", out type))
                    {
                        string extra = notification.userData.ContainsKey("extra") ? notification.userData["extra"] : string.Empty;

                        Statistic.Send(isOffline ? Statistics.LogKeys.localPushReceive : Statistics.LogKeys.remotePushReceive, type, string.Empty, extra);
                        if (verboseLogging)
                            Debug.Log("[Notifications] Received " + type + " (" + extra + ") " + (isOffline ? "offline" : "remote"));
                    }
				}
			}
		}

		void OnNotificationClicked(UTNotifications.ReceivedNotification notification)
		{
            if (onPushClicked != null)
                onPushClicked(notification);

			// Same classification as OnNotificationsReceived, sent under the visit keys instead of
			// the receive keys.
			bool isOffline = notification.userData.ContainsKey("is_offline");
            string type = string.Empty;
            if (notification.userData.TryGetValue("type", out type))
            {
                string extra = notification.userData.ContainsKey("extra") ? notification.userData["extra"] : string.Empty;

                Statistic.Send(isOffline ? Statistics.LogKeys.localPushVisit : Statistics.LogKeys.remotePushVisit, type, string.Empty, extra);
                if (verboseLogging)
                    Debug.Log("[Notifications] Clicked " + type + " (" + extra + ") " + (isOffline ? "offline" : "remote"));
            }
		}

		/// <summary>
		/// Takes no parameters and reads the token from PlayerPrefs, which lets it serve as an
		/// onConnected handler; without a stored token it does nothing.
		/// </summary>
		void SendToken()
		{
			if(!PlayerPrefs.HasKey(PlayerPrefsKeys.pushToken))
				return;
			
			if(verboseLogging)
                Debug.LogWarning("You push token is : " + PlayerPrefs.GetString(PlayerPrefsKeys.pushToken));
			
			var escaped = PlayerPrefs.GetString(PlayerPrefsKeys.pushToken);

			var data = new TokenSendRequest 
			{
				token = escaped
			};

			_backendConnection.SendServerRequestAsync<TokenSendRequest, JObject>(data, null, null);
		}


        /// <summary>
        /// Compares the stored Unix timestamp with now; without the key there is no cooldown. The
        /// value goes through ulong.Parse, so it must be the string written by
        /// iOSPopupsCooldownStart.
        /// </summary>
        private bool IsIOSPopupsCooldownActive()
        {
            if(!PlayerPrefs.HasKey(PlayerPrefsKeys.pushRepeatTime))
                return false;
            
            ulong currentTime = DateUtils.TimeNowUnixTimestamp();
            ulong repeatTime = ulong.Parse(PlayerPrefs.GetString(PlayerPrefsKeys.pushRepeatTime));

            return repeatTime > currentTime;
        }

        /// <summary>
        /// Checks every 3 seconds, up to 20 times. The first success records the grant and stops;
        /// if permission never arrives within about 60 seconds, nothing is recorded.
        /// </summary>
        private IEnumerator RepeatingIOSCheckAccess()
        {
            for (int i = 0; i < _checkCount; i++)
            {
                yield return new WaitForSeconds(_checkInterval);
                if (Manager.Instance.NotificationsAllowed())
                {
                    PlayerPrefs.SetInt(PlayerPrefsKeys.pushAccessGranted, 1);
                    if (onInitialized != null) onInitialized();
                    yield break;
                }
            }
        }

        /// <summary>
        /// Any read or parse failure is logged and leaves the list as it was.
        /// </summary>
        private void LoadScheduledNotifications()
        {
            try
            {
                var settingsFilePath = Path.Combine(Application.persistentDataPath, _scheduledNotificationCacheFile);
                if (File.Exists(settingsFilePath))
                {
                    var settingsJSON = File.ReadAllText(Path.Combine(Application.persistentDataPath, _scheduledNotificationCacheFile));
                    _scheduledNotifications = JsonConvert.DeserializeObject<List<ScheduledNotification>>(settingsJSON);

                    // Entries at or before the current local time are dropped, since they have
                    // already fired.
                    _scheduledNotifications.RemoveAll(x => DateTime.Compare(x.time, DateTime.Now) <= 0);

                    if (Debug.isDebugBuild)
                    {
                        foreach (var scheduledNotification in _scheduledNotifications)
                        {
                            Debug.Log("Scheduled " + scheduledNotification.id + " on " + scheduledNotification.time);
                        }
                    }
                }
                else
                {
                    _scheduledNotifications = new List<ScheduledNotification>();
                }

            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Regaining focus and unpausing both retry the retention statistic until it has been sent
        /// once in this session.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            if (hasFocus)
            {
                Send18HoursRetentionStatistic();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                Send18HoursRetentionStatistic();
            }
        }

        /// <summary>
        /// Reads the cache file directly, without dropping past entries, because it looks for a
        /// "newbie" entry whose time has already come. Finding one sends the 18_hours_retention
        /// visit statistic once. It also replaces the in-memory list with the file's full contents.
        /// </summary>
        private void Send18HoursRetentionStatistic()
        {
            if (is18HoursRetentionStatisticSended) return;
            try
            {
                var settingsFilePath = Path.Combine(Application.persistentDataPath, _scheduledNotificationCacheFile);
                if (File.Exists(settingsFilePath))
                {
                    var settingsJSON = File.ReadAllText(Path.Combine(Application.persistentDataPath, _scheduledNotificationCacheFile));
                    _scheduledNotifications = JsonConvert.DeserializeObject<List<ScheduledNotification>>(settingsJSON);

                    if (_scheduledNotifications.Exists(x => x.id == "newbie" && DateTime.Compare(x.time, DateTime.Now) <= 0))
                    {
                        Statistic.Send(Statistics.LogKeys.localPushVisit, "18_hours_retention", string.Empty);
                        is18HoursRetentionStatisticSended = true;
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// Rewrites the whole file from the list; a write failure is only logged, and the file
        /// keeps its previous contents.
        /// </summary>
        private void SaveScheduledNotifications()
        {
            try
            {
                File.WriteAllText(Path.Combine(Application.persistentDataPath,
                    _scheduledNotificationCacheFile), JsonConvert.SerializeObject(_scheduledNotifications));    
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        #endregion

        /// <summary>
        /// Json.NET serializes this through its public fields; time is compared against local
        /// DateTime.Now.
        /// </summary>
        private class ScheduledNotification
        {
            public string id;
            public DateTime time;
        }
    }
}
