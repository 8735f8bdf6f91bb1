/*
 * Sends registration and purchase events to Adjust. Each method builds an AdjustEvent from a fixed
 * event token, adds the user id as a callback parameter, calls Adjust.trackEvent and then logs to
 * the Unity console.
 */
using com.adjust.sdk;
using Kiss.Stats;
using UnityEngine;

namespace Kiss {
	public static class AdjustStatistic {

		/// <summary> Токен Adjust для игры </summary>
		public static string GetToken() {
			return "YOUR_ADJUST_APP_TOKEN";
		}

		public static void SendRegistrationData(string userId) {
			string eventToken = string.Empty;
			eventToken = "YOUR_REGISTRATION_EVENT_TOKEN";
			AdjustEvent adjEvent = new AdjustEvent(eventToken);
			adjEvent.addCallbackParameter("userId", userId);
			Adjust.trackEvent(adjEvent);

			Debug.Log("Adjust: Track new registration event: " + userId);
		}

		public static void SendPurchaseData(decimal amount, string currency) {
			string eventToken = string.Empty;
			eventToken = "YOUR_PURCHASE_EVENT_TOKEN";
			AdjustEvent adjEvent = new AdjustEvent(eventToken);
			// The decimal amount is narrowed to float. If no profile is loaded yet, the purchase
			// is still sent, just without a userId parameter.
			adjEvent.setRevenue((float)amount, currency);
			if (PlayerStats.readOnly.profile != null) {
				adjEvent.addCallbackParameter("userId", PlayerStats.readOnly.profile.userId.ToString());
			}
			Adjust.trackEvent(adjEvent);

			Debug.Log("Adjust: wrote payment: " + amount + " " + currency);
		}
	}
}
