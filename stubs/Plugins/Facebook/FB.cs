// Stands in for the Facebook SDK for Unity: logs in the local user, answers "/me" with that user's profile, "/me/albums" and an album's photos with the user's one photo album and other queries with no data; purchases are logged.
using System;
using System.Collections.Generic;
using System.Linq;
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

		/// <summary>
		/// Ignores the permissions and always succeeds with the local user's token. The Facebook
		/// SDK asks the user and may report a cancellation or an error.
		/// </summary>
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

		/// <summary>
		/// The method is ignored, so a POST gets the same local answer as a GET. The Facebook SDK
		/// sends the query to the Graph API.
		/// </summary>
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			var result = new Result();
			string path = query.Split('?')[0].Trim('/');
			string albumId = LocalUser.albumId.ToString();
			string[] photos = LocalUser.albumPhotos;
			var data = new List<object>();
			if (path == "me/albums" && LocalUser.hasAlbum)
			{
				var album = new Dictionary<string, object> { { "id", albumId }, { "name", LocalUser.albumTitle }, { "count", photos.Length } };
				if (photos.Length > 0)
					album["cover_photo"] = new Dictionary<string, object> { { "id", "1" } };
				data.Add(album);
			}
			else if (path == albumId + "/photos")
				data.AddRange(photos.Select((url, i) => new Dictionary<string, object> { { "id", (i + 1).ToString() }, { "images", new List<object> { new Dictionary<string, object> { { "height", 480 }, { "width", 480 }, { "source", url } } } } }));
			if (path == "me")
				result.ResultDictionary = new Dictionary<string, object> { { "id", LocalUser.id }, { "first_name", LocalUser.firstName }, { "last_name", LocalUser.lastName } };
			else
				result.ResultDictionary = new Dictionary<string, object> { { "data", data } };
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
