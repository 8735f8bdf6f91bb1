// Stands in for BestHTTP's HTTPRequest: sent with HttpClient (a file:// URI reads the file), its result arrives in the frame loop; yielded, it waits until done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UnityStandIn;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Post
	}

	public enum HTTPRequestStates
	{
		Initial,
		Processing,
		Finished,
		Error,
		TimedOut
	}

	public class HTTPRequest : IEnumerator, IDisposable
	{
		private readonly Uri _uri;
		private readonly HTTPMethods _method;
		private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
		private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
		private readonly List<KeyValuePair<string, byte[]>> _binaryData = new List<KeyValuePair<string, byte[]>>();

		public byte[] RawData { get; set; }
		public Action<HTTPRequest, long, long> OnProgress { get; set; }
		public HTTPRequestStates State { get; private set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }

		public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get)
		{
		}

		public HTTPRequest(Uri uri, HTTPMethods method)
		{
			_uri = uri;
			_method = method;
		}

		public void AddHeader(string name, string value)
		{
			_headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public void AddField(string fieldName, string value)
		{
			_fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		public void AddBinaryData(string fieldName, byte[] content)
		{
			_binaryData.Add(new KeyValuePair<string, byte[]>(fieldName, content));
		}

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			_ = Process(CreateMessage(), HTTPManager.client);
			return this;
		}

		/// <summary>
		/// Does nothing in this stub, while BestHTTP's Dispose releases what the request holds.
		/// </summary>
		public void Dispose()
		{
		}

		private HttpRequestMessage CreateMessage()
		{
			var message = new HttpRequestMessage(_method == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, _uri);
			if (RawData != null)
				message.Content = new ByteArrayContent(RawData);
			else if (_binaryData.Count > 0)
			{
				var form = new MultipartFormDataContent();
				foreach (var field in _fields)
					form.Add(new StringContent(field.Value), field.Key);
				foreach (var data in _binaryData)
				{
					var content = new ByteArrayContent(data.Value);
					content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
					form.Add(content, data.Key, data.Key + ".dat");
				}
				message.Content = form;
			}
			else if (_fields.Count > 0)
				message.Content = new FormUrlEncodedContent(_fields);

			message.Headers.ConnectionClose = !HTTPManager.KeepAliveDefaultValue;
			foreach (var header in _headers)
			{
				if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
			}
			return message;
		}

		private async Task Process(HttpRequestMessage message, HttpClient client)
		{
			HTTPResponse response = null;
			Exception exception = null;
			var state = HTTPRequestStates.Finished;
			try
			{
				if (_uri.IsFile)
				{
					response = new HTTPResponse(200, await File.ReadAllBytesAsync(_uri.LocalPath), new Dictionary<string, List<string>>());
				}
				else
				{
					using (message)
					using (var answer = await client.SendAsync(message))
					{
						var headers = answer.Headers.Concat(answer.Content.Headers)
							.GroupBy(h => h.Key.ToLowerInvariant())
							.ToDictionary(g => g.Key, g => g.SelectMany(h => h.Value).ToList());
						response = new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync(), headers);
					}
				}
			}
			catch (TaskCanceledException e)
			{
				exception = e;
				state = HTTPRequestStates.TimedOut;
			}
			catch (Exception e)
			{
				exception = e;
				state = HTTPRequestStates.Error;
			}
			Engine.Post(() =>
			{
				Response = response;
				Exception = exception;
				// OnProgress runs once, after the whole body has arrived, with both counts equal
				// to its length, and not at all for an empty body. BestHTTP reports progress as
				// data comes in.
				if (response != null && response.Data.Length > 0 && OnProgress != null)
					OnProgress(this, response.Data.Length, response.Data.Length);
				State = state;
			});
		}

		object IEnumerator.Current
		{
			get { return null; }
		}

		bool IEnumerator.MoveNext()
		{
			return State < HTTPRequestStates.Finished;
		}

		void IEnumerator.Reset()
		{
		}
	}
}
