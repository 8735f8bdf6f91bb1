/*
 * Runs an HTTP request as a coroutine task and turns the response into a result of type T. Process
 * builds the request through the overridable CreateRequest, adds headers, forwards progress and
 * waits. It reports transport or status failures through state.OnFailed. A successful body is
 * converted directly into an AssetBundle, string, Texture2D or byte array. Any other T is
 * deserialized from JSON or MessagePack on a worker thread while the coroutine polls each frame.
 * Conversion errors are stored in state.error rather than thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using GameDevWare.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Mellemex.Utils;
using UnityEngine;

namespace Kiss.Utils.Network
{
	public class UrlRequest<T> : AsyncTaskWithResult<T> where T : class
	{
		private const string couldntLoadAssetBundle = "Couldn't load AssetBundle";

		public string url;
		public SerializerType deserializer;
		/// <summary>
		/// Set only after a response with a success status.
		/// </summary>
		public Dictionary<string, List<string>> responseHeaders { get; private set; }

		public Dictionary<string, string> headers = new Dictionary<string, string>();

		public bool enableVerboseLogging = false;
		public bool enableJSONMissingMemberHandling = false;

		public bool testResponseError = false;

		protected virtual HTTPRequest CreateRequest()
		{
			return new HTTPRequest(new Uri(url));
		}

		protected override IEnumerator Process(ProgressWithResultState<T> state)
		{
			// An empty URL throws instead of reporting through state.
			if (string.IsNullOrEmpty(url))
				throw new Exception("URL Request: Url is empty!");

			var request = CreateRequest();
			foreach (var header in headers)
				request.AddHeader(header.Key, header.Value);

			var lastProgress = 0f;
			// Progress arrives as cumulative bytes, so only the increase is forwarded; 25 of 100
			// then 60 of 100 adds 0.25 then 0.35.
			request.OnProgress = (originalRequest, downloaded, downloadLength) =>
			{
				var progress = (float)downloaded / downloadLength;
				state.IncreaseProgress(progress - lastProgress);
				lastProgress = progress;
			};
			request.Send();

			yield return request;

			// Any state other than Finished, such as an error, abort or timeout, counts as a
			// transport failure.
			if (request.State != HTTPRequestStates.Finished)
			{
				var exceptionString = request.Exception != null ? request.Exception.Message : "unknown";
				Debug.LogError("URL Loader: Failed to perform \"" + url + "\": " + exceptionString + " state:" + request.State);
				state.OnFailed(exceptionString);
				request.Dispose();
				yield break;
			}

			// On a non-success status, the response body becomes the failure message.
			if (request.Response != null && !request.Response.IsSuccess)
			{
				Debug.LogError("URL Loader: Failed to perform \"" + url + "\": status " + request.Response.StatusCode + (request.Response != null ? ", Response data:\n" + request.Response.DataAsText : string.Empty));
				var exceptionString = request.Response != null ? request.Response.DataAsText : "Failed to perform \"" + url + "\": status " + request.Response.StatusCode;
				state.OnFailed(exceptionString);
				request.Dispose();
				yield break;
			}

			if (request.Response != null)
				responseHeaders = request.Response.Headers;

			var responseType = typeof(T);
			// Dispatches on the exact type of T; subclasses don't match these branches.
			if (responseType == typeof(AssetBundle))
			{
				var createRequest = AssetBundle.LoadFromMemoryAsync(request.Response.Data);
				if (createRequest == null)
					state.error = couldntLoadAssetBundle;
				else
				{
					yield return createRequest;
					if (createRequest.isDone)
						state.result = createRequest.assetBundle as T;
					else
						state.error = couldntLoadAssetBundle;
				}
			}
			else if (responseType == typeof(string))
			{
				try
				{
					state.result = request.Response.DataAsText as T;
					if (enableVerboseLogging)
					{
						if (Debug.isDebugBuild)
							Debug.Log("URL Loader: \"" + url + "\" done.\nResponse: " + request.Response.DataAsText);
						else
							Debug.Log("URL Loader: \"" + url + "\" done.");
					}
				}
				catch (Exception e)
				{
					state.error = e.Message;
				}
			}
			else if (responseType == typeof(Texture2D))
			{
				try
				{
					state.result = request.Response.DataAsTexture2D as T;
				}
				catch (Exception e)
				{
					state.error = e.Message;
				}
			}
			else if (responseType == typeof(byte[]))
			{
				try
				{
					state.result = request.Response.Data as T;
				}
				catch (Exception e)
				{
					state.error = e.Message;
				}
			}
			else
			{
				if (enableVerboseLogging)
				{
					if (deserializer == SerializerType.Json)
						Debug.Log("URL Loader: \"" + url + "\" done.\nResponse:\n" + request.Response.DataAsText);
					else
						Debug.Log("URL Loader: \"" + url + "\" done");
				}
				// An empty body fails before any deserialization is attempted.
				if (request.Response.DataAsText.Length == 0)
					state.OnFailed("Response is empty!");
				else
				{
					if (deserializer == SerializerType.Json)
						yield return state.SafeContinue(DeserializeJson(state, request));
					else
						yield return state.SafeContinue(DeserializeMsgPack(state, request));

					// A null result overwrites any parse error already stored with this message.
					if (state.result == null)
						state.error = "Empty server response";
				}
			}

			request.Dispose();
		}

		/// <summary>
		/// Runs on a worker thread. The Error callback marks each error as handled so parsing
		/// continues, and it keeps the last message in state.error; exceptions that still escape
		/// are caught below.
		/// </summary>
		private void ParseJson(ProgressWithResultState<T> state, string json)
		{
			try
			{
				var setting = new JsonSerializerSettings();
				setting.MissingMemberHandling = enableJSONMissingMemberHandling ? MissingMemberHandling.Error : MissingMemberHandling.Ignore;
				setting.Error = (sender, args) =>
				{
					args.ErrorContext.Handled = true;
					state.error = args.ErrorContext.Error.Message;
					Debug.LogError("Json parsing error : " + args.ErrorContext.Error.Message);
				};
				state.result = JsonConvert.DeserializeObject<T>(json, setting);
			}
			catch (Exception ex)
			{
				Debug.LogError("Url loader: Failed to parse json: " + ex);
				state.error = ex.Message;
			}
		}

		/// <summary>
		/// Parses on a separate thread and checks once per frame, at end of frame, whether it has
		/// finished.
		/// </summary>
		IEnumerator DeserializeJson(ProgressWithResultState<T> state, HTTPRequest request)
		{
			var th = new System.Threading.Thread(() =>
				{
					ParseJson(state, request.Response.DataAsText);
				});
			th.Start();
			while (th.IsAlive)
				yield return new WaitForEndOfFrame();
		}

		/// <summary>
		/// Reads MessagePack from the raw bytes; on any exception it logs and parses the body text
		/// as JSON instead.
		/// </summary>
		IEnumerator DeserializeMsgPack(ProgressWithResultState<T> state, HTTPRequest request)
		{
			var isDebugBuild = Debug.isDebugBuild;
			var th = new System.Threading.Thread(() =>
				{
					try
					{
						state.result = MsgPack.Deserialize<T>(new System.IO.MemoryStream(request.Response.Data));
					}
					catch (Exception ex)
					{
						Debug.LogException(new Exception("Url loader: Failed to parse msgpack: " + ex + ", fall back to json"));
						ParseJson(state, request.Response.DataAsText);
					}
				});
			th.Start();
			while (th.IsAlive)
				yield return new WaitForEndOfFrame();
		}
	}
}
