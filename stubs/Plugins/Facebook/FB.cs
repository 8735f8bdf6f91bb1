// Stands in for the Facebook SDK for Unity: logs in the local user, answers "/me" with that user's profile and other queries with no data; purchases are logged.
using System;
using System.Collections.Generic;
using Plugins;
using UnityEngine;
using UnityStandIn;

namespace Facebook.Unity
{
	public delegate void FacebookDelegate<T>(T result);

	public enum HttpMethod
	{
		GET,
		POST
	}

	public interface ILoginResult
	{
		AccessToken AccessToken { get; }
		string Error { get; }
		bool Cancelled { get; }
	}

	public interface IGraphResult
	{
		IDictionary<string, object> ResultDictionary { get; }
		string Error { get; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
		public string TokenString { get; private set; }

		internal AccessToken(string userId, string tokenString)
		{
			UserId = userId;
			TokenString = tokenString;
		}
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(Action onInitComplete = null)
		{
			IsInitialized = true;
			if (onInitComplete != null)
				Engine.Post(onInitComplete);
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			AccessToken.CurrentAccessToken = new AccessToken(LocalUser.id, LocalUser.token);
			var result = new Result { AccessToken = AccessToken.CurrentAccessToken };
			if (callback != null)
				Engine.Post(() => callback(result));
		}

		public static void LogOut()
		{
			AccessToken.CurrentAccessToken = null;
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			var result = new Result();
			if (query.Split('?')[0].Trim('/') == "me")
				result.ResultDictionary = new Dictionary<string, object> { { "id", LocalUser.id }, { "first_name", LocalUser.firstName }, { "last_name", LocalUser.lastName } };
			else
				result.ResultDictionary = new Dictionary<string, object> { { "data", new List<object>() } };
			if (callback != null)
				Engine.Post(() => callback(result));
		}

		public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
		{
			var details = new List<string>();
			if (parameters != null)
				foreach (var parameter in parameters)
					details.Add(parameter.Key + "=" + parameter.Value);
			Debug.Log("Facebook: LogPurchase " + logPurchase + " " + currency + " " + string.Join(", ", details));
		}

		private class Result : ILoginResult, IGraphResult
		{
			public AccessToken AccessToken { get; set; }
			public IDictionary<string, object> ResultDictionary { get; set; }
			public string Error { get; set; }
			public bool Cancelled { get; set; }
		}
	}
}
