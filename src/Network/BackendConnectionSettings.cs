/*
 * Unity component that holds the backend server entries plus request, socket and test toggles, all
 * set in the inspector. On Awake it picks the entry whose name equals defaultServerName. The
 * serverUrl, socketUrl, username and password getters then read from that chosen entry, and
 * assigning CurrentServer later switches all of them to another entry at once.
 */
using System;
using System.Collections.Generic;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Network
{
	public class BackendConnectionSettings : SingletonMonoBehaviour<BackendConnectionSettings>
	{
		[Serializable]
		public class ServerSettings
		{
			public string name;
			public string serverUrl;
			public string socketUrl;
			public string username;
			public string password;
		}

		public string requestsAdditionalHeaderKey;
		public string requestsAdditionalHeaderValue;
		public string defaultServerName = "Product";
		public List<ServerSettings> serversSettings;
		public bool selectServerOnStart;

		public float socketPingDelay = 60;

		[Header("Testing")]
		public bool enableMsgPack;
		public bool urlVerboseLogging;
		public bool urlResponseJsonErrorsLogging;
		public bool socketsVerboseLogging;
		public bool testSocketMessageFail;
		public bool testConnectionFail;
		public bool testSocketsDisconnect;
		public bool testCommandsFail;
		public bool testNoInternet;

		private ServerSettings _currentServerSettings;

		public string serverUrl
		{
			get { return _currentServerSettings.serverUrl; }
		}

		public string socketUrl
		{
			get { return _currentServerSettings.socketUrl; }
		}

		public string username
		{
			get { return _currentServerSettings.username; }
		}

		public string password
		{
			get { return _currentServerSettings.password; }
		}

		public string CurrentServer
		{
			get { return _currentServerSettings.name; }
			// Find returns the first entry with a matching name, or null when none matches, after
			// which every getter above throws; names should be unique and must include
			// defaultServerName.
			set { _currentServerSettings = serversSettings.Find(x => x.name == value); }
		}

		void Awake()
		{
			CurrentServer = defaultServerName;
		}
	}
}
