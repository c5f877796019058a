/*
 * Thin wrapper over one HttpClient that every call shares, so the Authorization header set after
 * login applies to all later requests from this instance. POST bodies are serialized to UTF-8 JSON
 * with Json.NET.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace EvviTo.Shared
{
	public class PassThroughHttpClient : IHttpClient
	{
		private HttpClient client;

		public PassThroughHttpClient ()
		{
			client = new HttpClient ();
		}

		public void AddAuthTokenToHeaders (string token)
		{
			// Replaces any earlier header with a Bearer header for the given token.
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue ("Bearer", token);
		}

		public Task<HttpResponseMessage> SendAsync (HttpRequestMessage requestMessage)
		{
			return client.SendAsync (requestMessage);
		}

		public Task<HttpResponseMessage> PostAsync (string requestUri, object objectToSerialise)
		{
      // Writes the target URI to the console on every post.
      Console.WriteLine("URI: " + requestUri);
      string serialisedObject = JsonConvert.SerializeObject(objectToSerialise);
			return client.PostAsync (requestUri, new StringContent(serialisedObject, System.Text.Encoding.UTF8, "application/json"));
		}

		public Task<HttpResponseMessage> DeleteAsync (string deleteUri)
		{
			return client.DeleteAsync (deleteUri);
		}
	}
}
