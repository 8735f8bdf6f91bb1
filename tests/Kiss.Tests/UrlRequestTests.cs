/*
 * Runs UrlGetRequest against a loopback HTTP server to check the exact request line it sends and
 * how it turns the reply into a result or an error.
 */
using System.Collections.Generic;
using Kiss.Utils.Network;
using Newtonsoft.Json.Linq;
using UnityStandIn;
using Xunit;

namespace Kiss.Tests
{
	public class UrlRequestTests
	{
		/// <summary>
		/// Starts the request and waits up to 10 seconds for either callback. It returns the JSON
		/// result compactly formatted, or the error, with the other left null.
		/// </summary>
		private static (string result, string error) Run(UrlRequest<JObject> request)
		{
			string result = null, error = null;
			bool done = false;
			request.Start(r => { result = r.ToString(Newtonsoft.Json.Formatting.None); done = true; }, e => { error = e; done = true; });
			Assert.True(Engine.RunUntil(() => done, 10f));
			return (result, error);
		}

		[Fact]
		public void GetSendsTheQueryAsTheCodeBuildsItAndParsesTheAnswer()
		{
			World.Fresh();
			using (var server = new Loopback((r, b) => (200, "{\"coins\":7}")))
			{
				var parameters = new Dictionary<string, string> { { "id", "5" }, { "name", "ann" } };
				var (result, error) = Run(new UrlGetRequest<JObject>(server.url + "api/me/get", parameters, null));

				Assert.Null(error);
				Assert.Equal("{\"coins\":7}", result);
				// The query begins with "?&" and the request line keeps a trailing space; the test
				// pins this exact form.
				Assert.Equal("GET /api/me/get?&id=5&name=ann ", server.requests[0]);
			}
		}

		[Fact]
		public void ErrorStatusBodyBecomesTheErrorAndAnEmptyBodyFails()
		{
			World.Fresh();
			// Paths containing "empty" get an empty 200 reply; every other path gets a 500 with a
			// JSON body.
			using (var server = new Loopback((r, b) => r.Request.RawUrl.Contains("empty") ? (200, "") : (500, "{\"code\":110}")))
			{
				var (_, error) = Run(new UrlGetRequest<JObject>(server.url + "api/session", new Dictionary<string, string>(), null));
				// On an error status, the body itself is passed on as the error.
				Assert.Equal("{\"code\":110}", error);

				var (result, emptyError) = Run(new UrlGetRequest<JObject>(server.url + "empty", new Dictionary<string, string>(), null));
				Assert.Null(result);
				Assert.Equal("Response is empty!", emptyError);
			}
		}
	}
}
