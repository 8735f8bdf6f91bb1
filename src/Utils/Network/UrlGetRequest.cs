/*
 * Builds a GET request by appending URL-escaped query parameters to the base URL; UrlRequest sends
 * it and converts the response into T.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using UnityEngine;

namespace Kiss.Utils.Network
{
	public class UrlGetRequest<T> : UrlRequest<T> where T : class
	{
		public Dictionary<string, string> parameters = new Dictionary<string, string>();

		public UrlGetRequest()
		{
		}

		public UrlGetRequest(string url, Dictionary<string, string> parameters, Action<T> onSuccess, Action<string> onFailed = null)
		{
			this.url = url;
			this.parameters = parameters;

			this.onCompletedResult += onSuccess;
			this.onFailed += onFailed;
		}

		protected override HTTPRequest CreateRequest()
		{
			var urlBuilder = new StringBuilder(this.url);
			if (parameters.Count > 0)
			{
				urlBuilder.Append("?");
				foreach (var p in parameters)
					urlBuilder.AppendFormat("&{0}={1}", Uri.EscapeDataString(p.Key), Uri.EscapeDataString(p.Value ?? string.Empty));
			}
			if (enableVerboseLogging)
				Debug.Log(">>> GET: " + urlBuilder);

			return new HTTPRequest(new Uri(urlBuilder.ToString()));
		}
	}
}
