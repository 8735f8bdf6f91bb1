// Stands in for the VK Unity SDK (com.playGenesis): logs in the local user and answers API calls with that user's profile, no friends and the user's one photo album.
using System;
using System.Linq;
using System.Web;
using Newtonsoft.Json.Linq;
using Plugins;
using UnityStandIn;

namespace com.playGenesis.VkUnityPlugin
{
	public class VkApi
	{
		public static VkApi VkApiInstance { get; } = new VkApi();
		public static VKToken CurrentToken { get; private set; }

		public event Action LoggedIn;
		public event Action LoggedOut;
		public event EventHandler<Error> AccessDenied;

		public bool IsUserLoggedIn
		{
			get { return CurrentToken != null; }
		}

		/// <summary>
		/// VK's SDK asks VK to authorize; here the token is set at once and LoggedIn fires later,
		/// via Engine.Post.
		/// </summary>
		public void Login()
		{
			CurrentToken = new VKToken { access_token = LocalUser.token };
			Engine.Post(() =>
			{
				if (LoggedIn != null)
					LoggedIn();
			});
		}

		public void Logout()
		{
			CurrentToken = null;
			Engine.Post(() =>
			{
				if (LoggedOut != null)
					LoggedOut();
			});
		}

		/// <summary>
		/// No request reaches VK: four methods are answered from the local user, any other with an
		/// empty item list.
		/// </summary>
		public void Call(VKRequest request)
		{
			JToken response;
			string[] photos = LocalUser.albumPhotos;
			switch (request.url.Split('?')[0])
			{
				case "users.get":
					response = new JArray(new JObject { ["id"] = LocalUser.id, ["first_name"] = LocalUser.firstName, ["last_name"] = LocalUser.lastName });
					break;
				case "photos.getAlbums":
					response = Items(LocalUser.hasAlbum ? new[] { new JObject { ["id"] = LocalUser.albumId, ["thumb_id"] = photos.Length > 0 ? 1 : 0, ["size"] = photos.Length, ["title"] = LocalUser.albumTitle } } : new JObject[0]);
					break;
				case "photos.getById":
					string[] wanted = Parameter(request.url, "photos").Split(',');
					response = new JArray(Photos(photos).Where(p => wanted.Contains(LocalUser.id + "_" + p["id"])));
					break;
				case "photos.get":
					response = Items(Parameter(request.url, "album_id") == LocalUser.albumId.ToString() ? Photos(photos) : new JObject[0]);
					break;
				default:
					response = Items(new JObject[0]);
					break;
			}
			request.response = new JObject { ["response"] = response }.ToString(Newtonsoft.Json.Formatting.None);
			Engine.Post(() =>
			{
				if (request.CallBackFunction != null)
					request.CallBackFunction(request);
			});
		}

		private static JObject Items(JObject[] items)
		{
			return new JObject { ["count"] = items.Length, ["items"] = new JArray(items) };
		}

		private static JObject[] Photos(string[] urls)
		{
			return urls.Select((url, i) => new JObject { ["id"] = i + 1, ["photo_604"] = url }).ToArray();
		}

		private static string Parameter(string url, string name)
		{
			return HttpUtility.ParseQueryString(url.Substring(url.IndexOf('?') + 1))[name] ?? string.Empty;
		}
	}

	public class VKToken
	{
		public string access_token;
	}

	public class VKRequest
	{
		public string url;
		public Action<VKRequest> CallBackFunction;
		public string response;
		public Error error;
	}

	public class Error
	{
		public string error_msg;
		public string fullJson;
	}
}
