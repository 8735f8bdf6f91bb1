// Stands in for the Odnoklassniki Unity SDK: logs in the local user and answers with that user's profile, no friends, no photos.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Plugins;
using UnityStandIn;

namespace Odnoklassniki
{
	public static class OK
	{
		private static readonly Dictionary<string, string> _answers = new Dictionary<string, string>
		{
			{ "friends.get", "[]" },
			{ "photos.getAlbums", "{\"albums\":[]}" },
			{ "photos.getPhotos", "{\"photos\":[]}" }
		};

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

		public static void API(string query, Dictionary<string, string> args, Action<OKResponse> callback, bool useSession)
		{
			string text;
			if (!_answers.TryGetValue(query, out text))
				text = "{}";
			var response = new OKResponse { Text = text, Array = text.StartsWith("[") ? new ArrayList() : null };
			Engine.Post(() => callback(response));
		}

		public static void GetCurrentUser(Action<OKUserInfo> callback, string[] fields)
		{
			var user = CurrentUser();
			Engine.Post(() => callback(user));
		}

		public static void GetInfo(Action<OKUserInfo[]> callback, string[] uids, string[] fields, bool useSession)
		{
			var users = uids.Where(uid => uid == LocalUser.id).Select(uid => CurrentUser()).ToArray();
			Engine.Post(() => callback(users));
		}

		private static OKUserInfo CurrentUser()
		{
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
