// Stands in for the VK Unity SDK (com.playGenesis): logs in the local user and answers API calls with that user's profile, no friends, no photos.
using System;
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

		public void Call(VKRequest request)
		{
			JToken response;
			switch (request.url.Split('?')[0])
			{
				case "users.get":
					response = new JArray(new JObject { ["id"] = LocalUser.id, ["first_name"] = LocalUser.firstName, ["last_name"] = LocalUser.lastName });
					break;
				case "photos.getById":
					response = new JArray();
					break;
				default:
					response = new JObject { ["count"] = 0, ["items"] = new JArray() };
					break;
			}
			request.response = new JObject { ["response"] = response }.ToString(Newtonsoft.Json.Formatting.None);
			Engine.Post(() =>
			{
				if (request.CallBackFunction != null)
					request.CallBackFunction(request);
			});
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
