// Stands in for UnityEngine.Application: answers as a plain Android device, reachable over its local network while the machine has an interface up other than loopback.
using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using UnityStandIn;

namespace UnityEngine
{
	public class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

		static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "kiss-standin");

		public static event LogCallback logMessageReceived;

		public static RuntimePlatform platform
		{
			get { return RuntimePlatform.Android; }
		}

		public static bool isEditor
		{
			get { return false; }
		}

		public static bool isPlaying
		{
			get { return true; }
		}

		public static string version
		{
			// Fixed here, while Unity returns the version set in the player settings.
			get { return "1.0"; }
		}

		public static string identifier
		{
			get { return "com.kiss.game"; }
		}

		public static string productName
		{
			get { return "Kiss"; }
		}

		public static SystemLanguage systemLanguage
		{
			get { return SystemLanguage.English; }
		}

		public static NetworkReachability internetReachability
		{
			get
			{
				bool up = NetworkInterface.GetAllNetworkInterfaces().Any(n => (n.OperationalStatus == OperationalStatus.Up || n.OperationalStatus == OperationalStatus.Unknown) && n.NetworkInterfaceType != NetworkInterfaceType.Loopback);
				return up ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		public static string absoluteURL { get; set; } = string.Empty;

		public static string persistentDataPath
		{
			get { return _persistentDataPath; }
			internal set
			{
				_persistentDataPath = value;
				Directory.CreateDirectory(value);
			}
		}

		/// <summary>
		/// Only logs the address, while Unity opens it in the browser or the app that handles it.
		/// </summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL " + url);
		}

		public static void Quit()
		{
			Engine.Quit();
		}

		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
		{
			Engine.Post(() => delegateMethod(SystemInfo.deviceUniqueIdentifier, false, ""));
			return true;
		}

		internal static void OnLog(string condition, string stackTrace, LogType type)
		{
			logMessageReceived?.Invoke(condition, stackTrace, type);
		}

		internal static void ClearHandlers()
		{
			logMessageReceived = null;
		}
	}
}
