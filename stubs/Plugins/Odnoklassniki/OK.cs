// Stands in for the Odnoklassniki Unity SDK: logs in the local user and answers with that user's profile, no friends and the user's one photo album.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Plugins;
using UnityStandIn;

namespace Odnoklassniki
{
	public static class OK
	{
		public static string AccessToken { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken != null; }
		}

		public static void Init(Action<bool> onInitComplete)
		{
			Engine.Post(() => onInitComplete(true));
		}

		public static void Auth(Action<bool> callback)
		{
			AccessToken = LocalUser.token;
			Engine.Post(() => callback(true));
		}

		public static void Logout()
		{
			AccessToken = null;
		}

		public static void API(string query, Action<OKResponse> callback)
		{
			API(query, new Dictionary<string, string>(), callback, true);
		}

		/// <summary>
		/// Only the aid argument is read, and useSession is ignored. The Odnoklassniki SDK sends
		/// the call to its servers.
		/// </summary>
		public static void API(string query, Dictionary<string, string> args, Action<OKResponse> callback, bool useSession)
		{
			string text = Answer(query, args);
			var response = new OKResponse { Text = text, Array = text.StartsWith("[") ? new ArrayList() : null };
			Engine.Post(() => callback(response));
		}

		private static string Answer(string query, Dictionary<string, string> args)
		{
			JObject[] photos = LocalUser.albumPhotos.Select((url, i) => new JObject { ["id"] = (i + 1).ToString(), ["pic640x480"] = url }).ToArray();
			string albumId = LocalUser.albumId.ToString();
			switch (query)
			{
				case "friends.get":
					return "[]";
				case "photos.getAlbums":
					var albums = new JArray();
					if (LocalUser.hasAlbum)
					{
						var album = new JObject { ["aid"] = albumId, ["title"] = LocalUser.albumTitle, ["photos_count"] = photos.Length };
						if (photos.Length > 0)
							album["main_photo"] = photos[0];
						albums.Add(album);
					}
					return new JObject { ["albums"] = albums }.ToString();
				case "photos.getPhotos":
					string aid;
					return new JObject { ["photos"] = new JArray(args.TryGetValue("aid", out aid) && aid == albumId ? photos : new JObject[0]) }.ToString();
				default:
					return "{}";
			}
		}

		public static void GetCurrentUser(Action<OKUserInfo> callback, string[] fields)
		{
			var user = CurrentUser();
			Engine.Post(() => callback(user));
		}

		/// <summary>
		/// Only uids equal to the local user's id get an entry, and fields are ignored.
		/// </summary>
		public static void GetInfo(Action<OKUserInfo[]> callback, string[] uids, string[] fields, bool useSession)
		{
			var users = uids.Where(uid => uid == LocalUser.id).Select(uid => CurrentUser()).ToArray();
			Engine.Post(() => callback(users));
		}

		private static OKUserInfo CurrentUser()
		{
			// Gender and pictures are empty strings and age stays 0, not the profile's real
			// values.
			return new OKUserInfo { uid = LocalUser.id, firstName = LocalUser.firstName, lastName = LocalUser.lastName, gender = string.Empty, pic1 = string.Empty, pic2 = string.Empty };
		}
	}

	public class OKResponse
	{
		public string Text;
		public string Error;
		public ArrayList Array;
	}

	public class OKUserInfo
	{
		public static class Field
		{
			public const string uid = "uid";
			public const string name = "name";
			public const string first_name = "first_name";
			public const string last_name = "last_name";
			public const string gender = "gender";
			public const string age = "age";
			public const string pic_1 = "pic_1";
		}

		public string uid;
		public string firstName;
		public string lastName;
		public string gender;
		public int age;
		public string pic1;
		public string pic2;
	}
}
