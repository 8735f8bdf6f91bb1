/*
 * Builds a POST request carrying an optional raw body, named binary fields and named text fields,
 * which UrlRequest sends and decodes. With verbose logging on, the whole payload is logged first,
 * with binary parts decoded as UTF-8.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using UnityEngine;

namespace Kiss.Utils.Network
{
	public class UrlPostRequest<T> : UrlRequest<T> where T : class
	{
		public byte[] rawData;
		public Dictionary<string, byte[]> rawDataParameters = new Dictionary<string, byte[]>();
		public Dictionary<string, string> parameters = new Dictionary<string, string>();


		public UrlPostRequest() { }
		/// <summary>
		/// The rawData argument fills rawDataParameters, the named binary fields, not the rawData
		/// body field.
		/// </summary>
		public UrlPostRequest(string url, Dictionary<string, byte[]> rawData, Dictionary<string, string> parameters, Action<T> onSuccess, Action<string> onFailed = null)
		{
			this.url = url;
			this.rawDataParameters = rawData;
			this.parameters = parameters;

			this.onCompletedResult += onSuccess;
			this.onFailed += onFailed;
		}

		protected override HTTPRequest CreateRequest()
		{
			// post parameters
			if (enableVerboseLogging)
			{
				var message = string.Empty;
				if (parameters.Count > 0)
				{
					message += "Parameters:\n";
					foreach (var p in parameters)
						message += p.Key + " - " + p.Value + "\n";
				}
				if (rawDataParameters.Count > 0)
				{
					message += "Raw data parameters:\n";
					foreach (var p in rawDataParameters)
						message += p.Key + " - " + Encoding.UTF8.GetString(p.Value) + "\n";
				}
				if (rawData != null && rawData.Length > 0)
					message += "Raw data: " + Encoding.UTF8.GetString(rawData);
				Debug.Log(">>> POST: " + url + "\n" + message);
			}

			// The raw body is assigned as is, even when null, then each binary and text field is
			// added by name.
			var request = new HTTPRequest(new Uri(url), HTTPMethods.Post);

			request.RawData = rawData;
			foreach(var p in rawDataParameters)
				request.AddBinaryData(p.Key, p.Value);
			foreach (var p in parameters)
				request.AddField(p.Key, p.Value);

			return request;
		}
	}
}
