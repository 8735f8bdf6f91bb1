/*
 * Keeps the game client's link to its backend over two channels: HTTP requests built by reflection
 * from request objects, and a WebSocket that carries server events. Reconnect runs the startup in
 * order: it opens the socket, sends the HTTP session start, then sends a session.start message
 * over the socket and waits for the SessionStart event. The state becomes Connected only if all
 * three steps succeed. Incoming socket messages are matched by method name to event types
 * collected in Awake, then handed to listeners kept in a static per-type registry. Once the socket
 * opens, two coroutines ping the server and reopen the socket if it drops while connected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Runtime.Serialization;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using BestHTTP.WebSocket;
using Kiss.Network.Events;
using Mellemex.Socnet;
using Mellemex.Utils;
using Kiss.Config;
using Kiss.Stats;
using Kiss.Statistics;
using Kiss.Utils.Network;
using Kiss.Sales;
using Opencoding.Console;
using Ping = Kiss.Network.Events.Ping;

namespace Kiss.Network
{
	/// <summary>
	/// Runs as a MonoBehaviour so its coroutines and Update run on the Unity main loop; the
	/// listener registry is static, so listeners added through one instance are seen by every
	/// instance.
	/// </summary>
	public class BackendConnection : MonoBehaviour
	{
		/// <summary>
		/// Reconnect sets Connecting when it starts and Connected only after all three steps
		/// succeed; any failed step or a call to Disconnect sets Disconnected.
		/// </summary>
		public enum State
		{
			Disconnected,
			Connecting,
			Connected
		}

		/// <summary>
		/// Every HTTP response is deserialized into this envelope: the typed payload plus the user
		/// status that ProcessServerRequest passes to PlayerStats. Both members start as new
		/// instances from their initializers.
		/// </summary>
		[DataContract]
		public class ServerResponseData<ResponseDataType> where ResponseDataType : new()
		{
			[DataMember]
			public ResponseDataType	response = new ResponseDataType();

			[DataMember]
			public ServerResponseUserStatus	status = new ServerResponseUserStatus();
		}

		public State currentState
		{
			get; private set;
		}

		public string sessionId
		{
			get; private set;
		}
		
		/// <summary>
		/// Set from the userId of the HTTP session start response in StartSession.
		/// </summary>
		public ulong sessionUserId
		{
			get; private set;
		}

		public event Action onConnected;
		/// <summary>
		/// Raised only by OnErrorOccured, when the device has no internet (or the test flag is set)
		/// and the state is Connected.
		/// </summary>
		public event Action onConnectionLost;
		/// <summary>
		/// PingSocketsCoroutine calls this on every fifth ping without a null check, so it has to
		/// be assigned before the socket has been open that long.
		/// </summary>
		public Func<SalesStatus> getPingData;
		/// <summary>
		/// Invoked for each Ping event through PingDataReceived, which SetupDependencies registers.
		/// </summary>
		public Action<Ping> onPingDataReceived;

		/// <summary>
		/// Maps each event type to its listeners; each entry wraps a typed Action so
		/// OnSocketsRecieved can call it with a plain object.
		/// </summary>
		static private Dictionary <Type, List <IEventListenerInvoker>> _eventListeners = new Dictionary <Type, List <IEventListenerInvoker>> ();

		private PlayerStats				_playerStats;
		private	BestHTTP.WebSocket.WebSocket				_socket;
		/// <summary>
		/// Created fresh by SocketsStartSession and released by OnSocketSessionStartReceived when
		/// the server confirms the socket session.
		/// </summary>
		private WaitCallback			_socketsConnectionWaiter;
		/// <summary>
		/// Written by OnSocketsRecieved when a message fails to parse or carries an error, and
		/// polled by SocketsStartSession to stop waiting early.
		/// </summary>
		private string					_socketConnectionError;
		/// <summary>
		/// Holds messages that SendSocketsMessage could not send because the socket was missing or
		/// closed.
		/// </summary>
		private	List<string>			_queuedMessages = new List<string> ();
		/// <summary>
		/// Maps the method name of a socket message to the event type to deserialize; filled once
		/// in Awake.
		/// </summary>
		private Dictionary<string,Type>	_eventsByMethodName = new Dictionary<string, Type>();

		private Coroutine				_pingSocketsCoroutine;
		private Coroutine				_checkSocketsCoroutine;
		private	BackendRequestsCache	_requestsCache;

		/// <summary>
		/// Short code for the current social network as the server expects it; any network not
		/// listed maps to "fb".
		/// </summary>
		private string _socnetId
		{
			get
			{
				switch (SocialNetwork.instance.currentSocnet)
				{
					case SocnetType.VKontakte:
						return "vk";
					case SocnetType.Odnoklassninki:
						return "ok";
					case SocnetType.Google:
						return "gg";
					case SocnetType.MobileDevice:
						return "md";
					default:
						return "fb";
				}
			}
		}

		/// <summary>
		/// Android builds with one specific application identifier report their own platform id;
		/// every platform other than iOS, the editor included, reports "android".
		/// </summary>
		private string _platformId
		{
			get
			{
				switch (Application.platform)
				{
					case RuntimePlatform.Android:
						if (Application.identifier == "com.norrivex.kisskiss")
							return "kiss_kiss_unity_android";
						return "android";
					case RuntimePlatform.IPhonePlayer:
						return "ios";
					default:
						return "android";
				}
			}
		}

		/// <summary>
		/// The editor always reports ru_RU, so sessions started from the editor have a fixed
		/// locale.
		/// </summary>
		private string _languageId
		{
			get
			{
				if (Application.isEditor)
					return "ru_RU";
				return PreciseLocale.GetLanguageID();
			}
		}

		private BackendConnectionSettings _settings
		{
			get 
			{
				return SingletonMonoBehaviour <BackendConnectionSettings>.instance;
			}
		}

		/// <summary>
		/// The method-name map must exist before any socket message arrives, and the cache is used
		/// by every HTTP request, so both are built here.
		/// </summary>
		private void Awake()
		{
			InitializeEventsList();
			_requestsCache = new BackendRequestsCache();
		}

		private void Update()
		{
			// The flag is cleared before the close, so each toggle in the settings closes the
			// socket once.
			if (_settings.testSocketsDisconnect)
			{
				_settings.testSocketsDisconnect = false;
				TestSocketsDisconnect();
			}
		}

		/// <summary>
		/// Scans every type in every loaded assembly for EventMethodName and maps the method name
		/// from the first such attribute to that type. Dictionary.Add throws on a duplicate key, so
		/// two types with the same method name make Awake throw.
		/// </summary>
		private void InitializeEventsList()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				foreach (Type type in assembly.GetTypes())
				{
					var attributes = type.GetCustomAttributes(typeof(EventMethodName), true);
					if (attributes != null && attributes.Length > 0)
						_eventsByMethodName.Add((attributes[0] as EventMethodName).methodName, type);
				}
			}
		}

		/// <summary>
		/// Must run before Reconnect: StartSession fails with "_playerStats is null" otherwise, and
		/// ProcessServerRequest calls UpdateState on it. The Ping listener goes into the static
		/// registry, so calling this twice makes each ping run the handler twice.
		/// </summary>
		public void SetupDependencies(PlayerStats playerStats)
		{
			_playerStats = playerStats;

			AddEventsListener<Ping>(PingDataReceived);
		}

		/// <summary>
		/// The three steps get progress weights 0.3, 0.3 and 0.4, which add up to the whole. A
		/// failed step reports to statistics, sets Disconnected and ends the coroutine, leaving its
		/// reason in state.error. onConnected fires only after full success.
		/// </summary>
		public IEnumerator Reconnect(ProgressState state)
		{
			Debug.Log("Backend: reconnecting...");
			currentState = State.Connecting;

			if (_settings.testConnectionFail)
			{
				state.error = "test";
				currentState = State.Disconnected;
				yield break;
			}

			yield return state.SafeContinue (OpenSockets(state.SubProgress(0.3f)));
			if (state.isFailed)
			{
				Statistic.SendError (Kiss.Statistics.ErrorsKeys.cantConnectSockets, state.error);
				currentState = State.Disconnected;
				yield break;
			}
			PerformanceStatistics.instance.TrackLoadingTime ("Sockets opened");

			yield return state.SafeContinue (StartSession(state.SubProgress(0.3f)));
			if (state.isFailed)
			{
				Statistic.SendError (Kiss.Statistics.ErrorsKeys.cantStartSession, state.error);
				currentState = State.Disconnected;
				yield break;
			}
			PerformanceStatistics.instance.TrackLoadingTime ("Started session");

			yield return state.SafeContinue (SocketsStartSession (state.SubProgress (0.4f)));
			if (state.isFailed)
			{
				Statistic.SendError (Kiss.Statistics.ErrorsKeys.cantStartSocketSession, state.error);
				currentState = State.Disconnected;
				yield break;
			}
			PerformanceStatistics.instance.TrackLoadingTime ("Sockets started session");

			currentState = State.Connected;
			if (onConnected != null)
				onConnected();

			Debug.Log("Backend: connected!");

			state.Complete();
		}

		/// <summary>
		/// Instance-level entry point to the static registry.
		/// </summary>
		public void AddListener<EventType>(Action <EventType> action) where EventType : IEvent
		{
			AddEventsListener<EventType> (action);
		}

		/// <summary>
		/// CloseSockets stops the coroutines only when the socket is still open, so they are also
		/// stopped here for the case where the socket has already dropped.
		/// </summary>
		public void Disconnect()
		{
			currentState = State.Disconnected;
			CloseSockets();
			if (_pingSocketsCoroutine != null)
				StopCoroutine(_pingSocketsCoroutine);
			if (_checkSocketsCoroutine != null)
				StopCoroutine(_checkSocketsCoroutine);
		}

		/// <summary>
		/// The list for a type is created when it is first needed. Adding the same action twice
		/// stores it twice, and both copies are invoked.
		/// </summary>
		public static void AddEventsListener <EventType>(Action <EventType> action) where EventType : IEvent
		{
			Type type = typeof(EventType);
			if (_eventListeners.ContainsKey(type) == false)
			{
				_eventListeners.Add (type, new List<IEventListenerInvoker> ());
			}

			_eventListeners [type].Add (new EventListenerInvoker<EventType> { func = action });
		}

		/// <summary>
		/// RemoveAll compares delegates by equality and removes every matching entry. The cast
		/// holds because each list only ever receives invokers of its own key type.
		/// </summary>
		public void RemoveListener <EventType>(Action <EventType> action) where EventType : IEvent
		{
			Type type = typeof(EventType);
			if (_eventListeners.ContainsKey(type) == false)
				return;

			_eventListeners [type].RemoveAll(x => ((EventListenerInvoker <EventType>)x).func == action);
		}

		/// <summary>
		/// Coroutine form: the result and error stay on state. On failure, OnErrorOccured is
		/// called, and it may raise onConnectionLost.
		/// </summary>
		public IEnumerator SendServerRequestAsync <RequestDataType, ResponseDataType>(ProgressWithResultState <ResponseDataType> state, RequestDataType parameters) where RequestDataType : ServerRequestBase where ResponseDataType : class, new()
		{
			yield return state.SafeContinue(ProcessServerRequest <RequestDataType, ResponseDataType>(state, parameters));
			if (state.isFailed)
				OnErrorOccured();
		}

		/// <summary>
		/// Callback form: wraps the same request in a task. onSuccess gets the payload, and on
		/// failure OnErrorOccured runs before onFailed gets the error text.
		/// </summary>
		public void SendServerRequestAsync<RequestDataType, ResponseDataType>(RequestDataType parameters, Action <ResponseDataType> onSuccess = null, Action <string> onFailed = null) where RequestDataType : ServerRequestBase where ResponseDataType : class, new()
		{
			var task = new FunctionalTaskWithResultAndParameter <ResponseDataType, RequestDataType>(ProcessServerRequest <RequestDataType, ResponseDataType>, parameters);
			task.onCompletedResult += onSuccess;
			task.onFailed += (x) => { OnErrorOccured(); if (onFailed != null) onFailed(x); };
			task.Start();
		}

		/// <summary>
		/// Closes the socket without changing currentState, so while Connected,
		/// CheckSocketsConnectionCoroutine treats it as an unexpected drop and reopens it.
		/// </summary>
		public void TestSocketsDisconnect()
		{
			Debug.Log("Test socket closing");
			_socket.Close();
		}

		/// <summary>
		/// Builds the request, adds headers with the cache's smart tags for its URL, and runs it
		/// into an envelope state. On failure it reports the error and completes with the error
		/// left on state. Otherwise it lets the cache inspect the request, runs the payload's
		/// OnDeserialized hook, copies the payload into state.result, passes the user status to
		/// PlayerStats and waits until the end of the frame before completing.
		/// </summary>
		protected IEnumerator ProcessServerRequest <RequestDataType, ResponseDataType> (ProgressWithResultState <ResponseDataType> state, RequestDataType parameters) where RequestDataType : ServerRequestBase where ResponseDataType : class, new()
		{
			var request = CreateServerRequestWithParameters <RequestDataType, ResponseDataType>(parameters);
			PutServerRequestHeaders(request, _requestsCache.GetSmartTagsForRequest(request.url));

			var requestState = new ProgressWithResultState <ServerResponseData <ResponseDataType>>(state, false, 1.0f);
			yield return requestState.SafeContinue(request.ProcessTask(requestState));
			if (state.isFailed)
			{
				Statistic.SendError (Kiss.Statistics.ErrorsKeys.failedServerRequest, parameters.requestName, new Dictionary<string, Mellemex.EventLog.Utils.IntOrString>() { { "error", state.error } });
				state.Complete ();
				yield break;
			}

			// Runs before the test failure check, so a request failed on purpose still updates the
			// cache.
			_requestsCache.CheckServerRequestCache(request);

			if (SingletonMonoBehaviour <BackendConnectionSettings>.instance.testCommandsFail)
			{
				Debug.LogError("Failing request as test: " + request.url);
				state.error = "test";
				state.Complete ();
				yield break;
			}

			// A null envelope leaves state.result unset while still completing; callers such as
			// StartSession check the result for null.
			if (requestState.result != null)
			{
				if (requestState.result.response is IOnDeserialized)
					(requestState.result.response as IOnDeserialized).OnDeserialized ();
				
				state.result = requestState.result.response;
				ServerResponseUserStatus playerStatus = requestState.result.status;
				_playerStats.UpdateState (playerStatus);
				yield return new WaitForEndOfFrame ();
			}

			state.Complete();
		}

		/// <summary>
		/// GET requests put each public non-null field into the query under its JsonProperty name
		/// if it has one, with bools lowercased, so a bool field marked JsonProperty("force") set
		/// to true gives force=true. All other requests send the whole object as a JSON body unless
		/// it serializes to "{}", and add each public BinaryData field as a raw byte parameter
		/// under its field name.
		/// </summary>
		protected UrlRequest <ServerResponseData <ResponseDataType>> CreateServerRequestWithParameters <RequestDataType, ResponseDataType>(RequestDataType parameters) where RequestDataType : ServerRequestBase where ResponseDataType : class, new()
		{
			UrlRequest <ServerResponseData <ResponseDataType>> url = null;

			if (parameters != null && parameters.httpMethod == Kiss.Utils.HTTPMethod.Get)
			{
				var urlGet = new UrlGetRequest <ServerResponseData <ResponseDataType>>();
				if (parameters != null)
				{
					var fields = typeof (RequestDataType).GetFields ();
					foreach (var f in fields)
					{
						if (f.IsPublic)
						{
							string fieldName = f.Name;
							var attributes = f.GetCustomAttributes(typeof(JsonPropertyAttribute), true);
							if (attributes != null && attributes.Length > 0)
								fieldName = (attributes[0] as JsonPropertyAttribute).PropertyName;

							object rawValue = f.GetValue(parameters);
							if (rawValue == null)
								continue;
							string fieldValue = rawValue.ToString();
							if (f.FieldType == typeof(bool))
								fieldValue = fieldValue.ToLower();

							urlGet.parameters.Add(fieldName, fieldValue);
						}
					}
				}

				url = urlGet;
			}
			else
			{
				var urlPost = new UrlPostRequest <ServerResponseData <ResponseDataType>>();

				var parametersStr = JsonConvert.SerializeObject(parameters);
				if (parametersStr != "{}")
					urlPost.rawData = System.Text.Encoding.UTF8.GetBytes(parametersStr);

				var fields = typeof (RequestDataType).GetFields ();
				foreach (var field in fields)
				{
					if (field.IsPublic)
					{
						var customAttributes = field.GetCustomAttributes(typeof(BinaryData), true);
						if (customAttributes.Length == 0)
							continue;

						string fieldName = field.Name;
						byte[] rawBinaryData = (byte[])field.GetValue(parameters);
						urlPost.rawDataParameters.Add(fieldName, rawBinaryData);
					}
				}

				url = urlPost;
			}

			// The request name is appended right after serverUrl with no separator added.
			url.url = SingletonMonoBehaviour <BackendConnectionSettings>.instance.serverUrl + parameters.requestName;
			url.enableVerboseLogging = SingletonMonoBehaviour <BackendConnectionSettings>.instance.urlVerboseLogging;
			url.enableJSONMissingMemberHandling = SingletonMonoBehaviour <BackendConnectionSettings>.instance.urlResponseJsonErrorsLogging;
			// MsgPack decoding is used only when the response type carries the MsgPack attribute
			// and the settings enable it; otherwise the request keeps its default deserializer.
			var useBinaryResponse = typeof (ResponseDataType).GetCustomAttributes (typeof(MsgPack), true).Length > 0;
			if (useBinaryResponse && SingletonMonoBehaviour <BackendConnectionSettings>.instance.enableMsgPack)
				url.deserializer = SerializerType.MsgPack;

			return url;
		}

		/// <summary>
		/// Adds a fixed User-Agent. The extra header is added only when both its key and value are
		/// non-empty, and Basic auth only when both username and password are. Smart tags are
		/// joined with '|', so tags a, b and c give the smartetag header "a|b|c"; an empty list
		/// still adds an empty header, and a null list adds none.
		/// </summary>
		protected void PutServerRequestHeaders<ResponseDataType>(UrlRequest <ServerResponseData <ResponseDataType>> request, List<string> smartTags) where ResponseDataType : class, new()
		{
			request.headers.Add("User-Agent", "kisskiss-mobile");

			if (!string.IsNullOrEmpty(SingletonMonoBehaviour <BackendConnectionSettings>.instance.requestsAdditionalHeaderKey) && !string.IsNullOrEmpty(SingletonMonoBehaviour <BackendConnectionSettings>.instance.requestsAdditionalHeaderValue))
				request.headers.Add(SingletonMonoBehaviour <BackendConnectionSettings>.instance.requestsAdditionalHeaderKey, SingletonMonoBehaviour <BackendConnectionSettings>.instance.requestsAdditionalHeaderValue);

			if (!string.IsNullOrEmpty(SingletonMonoBehaviour <BackendConnectionSettings>.instance.username) && !string.IsNullOrEmpty(SingletonMonoBehaviour <BackendConnectionSettings>.instance.password))
			{
				string auth = SingletonMonoBehaviour <BackendConnectionSettings>.instance.username + ":" + SingletonMonoBehaviour <BackendConnectionSettings>.instance.password;
				var bytes = Encoding.UTF8.GetBytes(auth);
				request.headers.Add("Authorization", "Basic " + Convert.ToBase64String(bytes));
			}

			if (smartTags != null)
			{
				string strSmartETag = string.Empty;
				for (int i = 0; i < smartTags.Count; i++)
				{
					if (i == 0)
						strSmartETag = smartTags [i];
					else
						strSmartETag = strSmartETag + '|' + smartTags[i];
				}

				request.headers.Add ("smartetag", strSmartETag);
			}
		}

		/// <summary>
		/// Sends a PingData message every socketPingDelay seconds. pingNum starts counting at 1, so
		/// the 5th, 10th and later multiples of five carry getPingData's result, and the other
		/// pings go out without it.
		/// </summary>
		private IEnumerator PingSocketsCoroutine()
		{
			int pingNum = 0;
			while (true)
			{
				yield return new WaitForSeconds (_settings.socketPingDelay);

				if (_settings.socketsVerboseLogging)
					Debug.Log ("Socket - ping! " + Time.time);

				PingData data = new PingData ();

				pingNum++;
				if (pingNum % 5 == 0)
				{
					data.data = getPingData ();
				}

				string strData = JsonConvert.SerializeObject(data);
				SendSocketsMessage(strData);
			}
		}

		/// <summary>
		/// Checks once a second. It does nothing while the socket is open or while the state is not
		/// Connected, so it stays idle during Reconnect and after Disconnect. A reopen passes false
		/// so OnOpen does not stop and restart this same running coroutine. Only the socket session
		/// is restarted, not the HTTP session, and a failure is retried on the next tick.
		/// </summary>
		private IEnumerator CheckSocketsConnectionCoroutine()
		{
			while (true)
			{
				yield return new WaitForSeconds (1.0f);

				if (_socket != null && _socket.IsOpen)
					continue;
				if (currentState != BackendConnection.State.Connected)
					continue;
				
				Debug.LogWarning ("Unexpected sockets disconnection! Trying to reconnect");

				// The two steps share the progress evenly, 0.5 each.
				var state = new ProgressState();
				yield return state.SafeContinue(OpenSockets(state.SubProgress(0.5f), false));
				if (state.isFailed)
				{
					OnErrorOccured ();
					continue;
				}

				Debug.LogWarning ("Connection opened");

				yield return state.SafeContinue(SocketsStartSession(state.SubProgress(0.5f)));
				if (state.isFailed)
				{
					OnErrorOccured ();
					continue;
				}

				Debug.LogWarning ("Session restarted");
			}
		}

		/// <summary>
		/// Other failures do nothing here; only a lost connection while Connected is reported,
		/// through onConnectionLost.
		/// </summary>
		private void OnErrorOccured()
		{
			if (Application.internetReachability == NetworkReachability.NotReachable ||
				SingletonMonoBehaviour <BackendConnectionSettings>.instance.testNoInternet)
			{
				if (onConnectionLost != null && currentState == State.Connected)
					onConnectionLost ();
			}
		}

		private void PingDataReceived(Ping pingData)
		{
			if (onPingDataReceived != null)
				onPingDataReceived(pingData);
		}

		#region Sockets

		/// <summary>
		/// Closes any previous socket, creates one for socketUrl, wires its callbacks and opens it.
		/// The coroutine then waits until OnOpen or OnError releases connectSync. It completes
		/// either way, and the caller tells failure from success by the error that OnError puts on
		/// state.
		/// </summary>
		private IEnumerator OpenSockets(ProgressState state, bool resetSocketCoroutines = true)
		{
			CloseSockets ();
			if (_settings.socketsVerboseLogging)
				Debug.Log ("Opening sockets...");

			var connectSync = new WaitCallback ();

			_socket = new WebSocket (new Uri(_settings.socketUrl));

			_socket.OnOpen = (x) =>
			{
				if (_settings.socketsVerboseLogging)
					Debug.Log ("Sockets opened");

				if (resetSocketCoroutines)
				{
					if (_pingSocketsCoroutine != null)
						StopCoroutine(_pingSocketsCoroutine);
					if (_checkSocketsCoroutine != null)
						StopCoroutine(_checkSocketsCoroutine);

					_pingSocketsCoroutine = StartCoroutine(PingSocketsCoroutine());
					_checkSocketsCoroutine = StartCoroutine(CheckSocketsConnectionCoroutine());
				}

				// The coroutines are restarted before the waiting opener is released.
				connectSync.Continue();
			};

			_socket.OnError = (x, exc) =>
			{
				string strError = "sockets unknown error";
				// The error text comes from the exception if there is one, otherwise from the
				// server response body with its status code, and otherwise stays generic.
				if (exc != null)
					strError = exc.ToString();
				else if (x.InternalRequest != null && x.InternalRequest.Response != null && x.InternalRequest.Response.DataAsText != null)
					strError = x.InternalRequest.Response.DataAsText + ", Status: " + x.InternalRequest.Response.StatusCode;
				
				Debug.LogError ("Failed to connect sockets:" + strError);
				state.error = strError;

				connectSync.Continue ();
			};

			_socket.OnMessage = (x, msg) =>
			{
				OnSocketsRecieved(msg);
			};

			_socket.Open ();

			yield return connectSync;
			state.Complete();
		}

		/// <summary>
		/// Does nothing when there is no socket or it is already closed, and the coroutines are
		/// only stopped on the closing path; the fields are nulled so later null checks skip them.
		/// </summary>
		private void CloseSockets()
		{
			if (_socket == null || _socket.IsOpen == false)
				return;

			_socket.Close();
			if (_pingSocketsCoroutine != null)
			{
				StopCoroutine(_pingSocketsCoroutine);
				_pingSocketsCoroutine = null;
			}
			if (_checkSocketsCoroutine != null)
			{
				StopCoroutine(_checkSocketsCoroutine);
				_checkSocketsCoroutine = null;
			}

			if (_settings.socketsVerboseLogging)
				Debug.Log ("Sockets closed");
		}

		/// <summary>
		/// When the socket is missing or closed, the message goes to _queuedMessages instead of
		/// being sent.
		/// </summary>
		private void SendSocketsMessage(string msg)
		{
			if (_socket == null || _socket.IsOpen == false)
			{
				_queuedMessages.Add (msg);
				Debug.LogWarning("Can't send socket message - isn't opened. Put message into queue...");
				return;
			}

			if (_settings.socketsVerboseLogging)
				Debug.LogWarning (">> Socket send msg:" + msg);
			_socket.Send (msg);
		}

		#region Socket start server session
		/// <summary>
		/// The session.start message sent over the socket; JsonConvert writes id, data and method
		/// under these field names.
		/// </summary>
		class SocketStartSessionData
		{
			public string	id;

			public Data data = new Data();
			public class Data
			{
				public string accessToken;
				public string clientEngine;
				public string clientBuildType;
				public string clientPlatform;
				public string clientVersionName;
				public string locale;
				public string platformId;
				public string resolution;
				public string socialId;
				public string timezone;
				public string clientDevice;
			};

			public string	method = "session.start";
		};

		/// <summary>
		/// HTTP session start. It needs the social network user, and it joins the config's
		/// experiments with commas, so a and b give "a,b" and none gives an empty string. It fails
		/// if the result or _playerStats is null. On success it records isNewPlayer and userId,
		/// stores the userId in PlayerPrefs, and sends registration data to Adjust for a new
		/// player.
		/// </summary>
		private IEnumerator StartSession(ProgressState state)
		{
			var parameters = new SessionStartRequest();
			if (SocialNetwork.instance == null || SocialNetwork.instance.meUser == null)
			{
				state.OnFailed("SocialNetwork.instance.meUser is null");
				state.Complete();
				yield break;
			}

			StringBuilder avalaibleExperiments = new StringBuilder();
			if (GameConfig.instance.avalaibleExperiments != null)
			{
				for (int i = 0; i < GameConfig.instance.avalaibleExperiments.Count; i++)
				{
					avalaibleExperiments.Append(GameConfig.instance.avalaibleExperiments[i]);
					if (i != GameConfig.instance.avalaibleExperiments.Count - 1)
						avalaibleExperiments.Append(',');
				}
			}

			parameters.socialId = SocialNetwork.instance.meUser.socialId;
			parameters.accessToken = SocialNetwork.instance.meUser.tokenId;
			parameters.locale = _languageId;
			parameters.platform = _platformId;
			parameters.clientVersionName = Version.current;
			parameters.clientEngine = "unity";
			parameters.platformId = _socnetId;
			parameters.tags = avalaibleExperiments.ToString();
			// Sent unescaped here, while the socket message escapes the same name for URLs.
			parameters.timezone = TimeZone.CurrentTimeZone.DaylightName;

			// The request gets 0.9 of this step's progress.
			var sessionStartState = new ProgressWithResultState<SessionStartResponse>(state, false, 0.9f);
			yield return state.SafeContinue(SendServerRequestAsync (sessionStartState, parameters));
			if (sessionStartState.result == null)
			{
				state.OnFailed("result is null, " + sessionStartState.error);
				state.Complete();
				yield break;
			}

			if (_playerStats == null)
			{
				state.OnFailed("_playerStats is null");
				state.Complete();
				yield break;
			}

			// playerStats mustn't be null if successfully completed (because server data has been parsed and assigned to serializable class)
			if (state.isSuccess)
			{
				_playerStats.isNewPlayer = sessionStartState.result.isNew;
				sessionUserId = sessionStartState.result.userId;
				PlayerPrefs.SetString(PlayerPrefsKeys.userId, sessionUserId.ToString());

				Debug.Log("Session started");

				if (state.isSuccess && sessionStartState.result.isNew)
					AdjustStatistic.SendRegistrationData(sessionStartState.result.userId.ToString());

				state.Complete();
			}
			else
			{
				state.OnFailed(sessionStartState.error);
				state.Complete();
				yield break;
			}
		}

		/// <summary>
		/// Resets the waiter and the error before sending, so values from an earlier attempt do not
		/// count. It then waits up to 60 seconds, counted down by frame delta time, for
		/// OnSocketSessionStartReceived to release the waiter. An error set by OnSocketsRecieved
		/// ends the wait at once with that message, and a waiter still held when time runs out
		/// becomes a timeout error.
		/// </summary>
		private IEnumerator SocketsStartSession(ProgressState state)
		{
			if (SocialNetwork.instance.meUser == null)
			{
				state.OnFailed("Social network user is null!");
				yield break;
			}

			// A new GUID id is used on every attempt.
			var requestData = new SocketStartSessionData()
			{
				data = {
						accessToken = SocialNetwork.instance.meUser.tokenId,
						clientEngine = "unity",
						clientBuildType = Debug.isDebugBuild ? "debug" : "release",
						clientPlatform = _platformId,
						clientVersionName = Version.current,
						locale = _languageId,
						platformId = _socnetId,
						resolution = Kiss.Utils.Resolution.currentName.ToLower(),
						socialId = SocialNetwork.instance.meUser.socialId,
						timezone = WWW.EscapeURL(TimeZone.CurrentTimeZone.DaylightName),
						clientDevice = SystemInfo.deviceModel
					},
				id = Guid.NewGuid().ToString ()
			};

			var dataStr = JsonConvert.SerializeObject(requestData);

			_socketsConnectionWaiter = new WaitCallback ();
			_socketConnectionError = string.Empty;
			SendSocketsMessage(dataStr);

			// sockets response timeout: 60 seconds
			float time = 60.0f;
			while (time > 0)
			{
				time -= Time.deltaTime;
				// return if error occured
				if (string.IsNullOrEmpty(_socketConnectionError) == false)
				{
					state.error = _socketConnectionError;
					state.Complete ();
					yield break;
				}

				if (_socketsConnectionWaiter.keepWaiting)
				{
					yield return new WaitForEndOfFrame();
				}
			}

			// wait
			if (_socketsConnectionWaiter.keepWaiting)
				state.error = "Sockets start session timeout or error, see log for more info";
			else
				Debug.Log ("Sockets session started");
			state.Complete ();
		}

		/// <summary>
		/// Called by OnSocketsRecieved after the SessionStart listeners have run. It records the
		/// socket session id, releases the handshake wait, and stores the server's userId in
		/// PlayerPrefs, overwriting what StartSession wrote.
		/// </summary>
		private void OnSocketSessionStartReceived(SessionStart data)
		{
			sessionId = data.response.sessionId;

			if (_socketsConnectionWaiter != null)
				_socketsConnectionWaiter.Continue();

			if (data != null && data.response != null)
				PlayerPrefs.SetString(PlayerPrefsKeys.userId, data.response.userId.ToString());
		}

		#endregion
		/// <summary>
		/// Copies the queue and clears it before iterating, so the list being enumerated is never
		/// the one that gets modified.
		/// </summary>
		private void SendQueuedMessages()
		{
			List <string> queue = new List<string>();
			queue.AddRange(_queuedMessages);
			_queuedMessages.Clear();

			foreach (var msg in queue)
				SendMessage (msg);
		}

		/// <summary>
		/// Feeds a string through the same parse and dispatch path as a real socket message, so
		/// handlers can be exercised without the server.
		/// </summary>
		public void SendFakeSocketMessageSelf(string msg)
		{
			Debug.LogWarning("Fake Socket message sended: " + msg);
			OnSocketsRecieved(msg);
		}

		/// <summary>
		/// Envelope fields read from each message; version and id are read, but only method and
		/// data drive dispatch.
		/// </summary>
		private class EventDataFormat
		{
			public int		version;
			public string	id;
			public string	method;
			public object	data;
		};

		/// <summary>
		/// Parses the message as JSON. A message with an "error" member throws, and its text
		/// reaches _socketConnectionError, which aborts a pending SocketsStartSession. An unknown
		/// method is logged and dropped, and a message without data reaches no listener. Any
		/// exception, including one thrown by a listener, is reported and stored the same way.
		/// </summary>
		private void OnSocketsRecieved(string msg)
		{
			if (_settings.testSocketMessageFail)
				msg = "incorrect data";

			if (_settings.socketsVerboseLogging)
				Debug.LogWarning("Socket received: " + msg);

			try
			{
				JObject obj = JObject.Parse(msg);
				var responseData = new EventDataFormat();

				if (obj ["version"] != null)
					responseData.version = obj["version"].ToObject<int>();

				if (obj ["id"] != null)
					responseData.id = (obj ["id"].ToObject<string>());

				if (obj["method"] != null)
					responseData.method = obj["method"].ToObject<string>();

				if (obj["error"] != null)
					throw new Exception("Error in message: " + obj["error"].ToString());

                // A message with no method leaves it null, and ContainsKey throws on a null key,
                // so that case also ends in the catch block.
                if (!_eventsByMethodName.ContainsKey(responseData.method))
                {
					Debug.LogError ("Failed to process received event: " + responseData.method + ", can't create event object");
                    return;
                }

				if (obj["data"] != null)
				{
					var serializer = JsonSerializer.CreateDefault(
						new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
					// Null JSON values are ignored, so fields the server sends as null keep their
					// initializer values.
					responseData.data = obj["data"].ToObject(_eventsByMethodName[responseData.method], serializer);
					IEvent eventData = responseData.data as IEvent;
					eventData.OnDeserialized(obj["data"]);
                
					Type type = eventData.GetType();
					// Listeners are looked up by the exact runtime type and called in the order
					// they were added; listeners registered for a base type or interface are not
					// called.
					if (_eventListeners.ContainsKey(type))
					{
						foreach (var listener in _eventListeners[type])
							listener.Invoke(eventData);
					}

					// SessionStart also completes the socket handshake after its listeners have
					// run.
					if (type == typeof(SessionStart))
						OnSocketSessionStartReceived(responseData.data as SessionStart);
				}
			}
			catch (Exception ex)
			{
				Statistic.SendError (Kiss.Statistics.ErrorsKeys.cantProcessSocket, ex.Message);
				Debug.LogError("Failed to process socket message:" + msg + ", error:" + ex.Message + "," + ex.Source + "; " + ex.ToString());
				_socketConnectionError = ex.Message;
			}
		}

		/// <summary>
		/// The untyped base lets invokers for different event types share one list type in the
		/// registry.
		/// </summary>
		protected abstract class IEventListenerInvoker
		{
			public abstract void Invoke(object obj);
		}

		protected class EventListenerInvoker <T> : IEventListenerInvoker where T : IEvent
		{
			public Action <T>	func;

			public override void Invoke(object obj)
			{
				// With as, an object of another type would reach func as null.
				func(obj as T);
			}
		}

		#endregion
	}
}
