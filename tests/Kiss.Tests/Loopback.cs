/*
 * A minimal HTTP server on a free loopback port. It answers every request through the function
 * given to the constructor and records each one as "METHOD rawurl body". A background thread
 * accepts one request at a time until Dispose closes the listener.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Kiss.Tests
{
	public class Loopback : IDisposable
	{
		public readonly string url;
		/// <summary>
		/// Entries are added on the serving thread while holding a lock on this list.
		/// </summary>
		public readonly List<string> requests = new List<string>();
		private readonly HttpListener _listener = new HttpListener();
		private readonly Func<HttpListenerContext, string, (int status, string body)> _answer;

		public Loopback(Func<HttpListenerContext, string, (int status, string body)> answer)
		{
			_answer = answer;
			url = "http://127.0.0.1:" + FreePort() + "/";
			_listener.Prefixes.Add(url);
			_listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public static int FreePort()
		{
			// Port 0 lets the operating system choose a free port. The listener is stopped at once
			// and only the port number is returned; Game uses this as well.
			var socket = new TcpListener(IPAddress.Loopback, 0);
			socket.Start();
			int port = ((IPEndPoint)socket.LocalEndpoint).Port;
			socket.Stop();
			return port;
		}

		private void Serve()
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = _listener.GetContext();
				}
				catch (HttpListenerException)
				{
					// Closing the listener in Dispose makes GetContext throw, which ends this loop
					// and its thread.
					return;
				}
				string body = new StreamReader(context.Request.InputStream).ReadToEnd();
				lock (requests)
				{
					requests.Add(context.Request.HttpMethod + " " + context.Request.RawUrl + " " + body);
				}
				var (status, answer) = _answer(context, body);
				// The status must be set before anything is written to the body, since the headers
				// go out with the first bytes.
				context.Response.StatusCode = status;
				// Disposing the writer closes the output stream, which completes the response.
				using (var writer = new StreamWriter(context.Response.OutputStream))
				{
					writer.Write(answer);
				}
			}
		}

		public void Dispose()
		{
			_listener.Close();
		}
	}
}
