/*
 * Builds request messages and URI strings for each API call by joining ApiConstants.BaseUrl with a
 * path constant and, where needed, a trailing segment. GET calls get a full HttpRequestMessage.
 * Create and delete calls get only a URI string, because the HTTP client builds those requests
 * itself.
 */
using System.Net.Http;

namespace EvviTo.Shared
{
	public class HttpRequestFactory : IHttpRequestFactory
	{
		public HttpRequestFactory ()
		{
		}

		public HttpRequestMessage GetLoginRequest(User user) 
		{
			// Credentials travel as custom email and password headers on a POST with no body.
			HttpRequestMessage httpRequestMessage  = new HttpRequestMessage (HttpMethod.Post, getUri (ApiConstants.LoginPath));
			httpRequestMessage.Headers.Add ("email", user.EmailAddress);
			httpRequestMessage.Headers.Add ("password", user.Password);
			return httpRequestMessage;
		}

		public HttpRequestMessage GetEvviToDeviceRequest (string deviceId)
		{
			return new HttpRequestMessage (HttpMethod.Get, getUriWithPathParameter (ApiConstants.EvviToDevices, deviceId));
		}

		public HttpRequestMessage GetPairedDevicesRequest (int patientId)
		{
			// For patient 42 the result is BaseUrl, then the PairedDevices path, then "/42".
			return new HttpRequestMessage (HttpMethod.Get, getUri (ApiConstants.PairedDevices) + "/" + patientId);
		}

		public HttpRequestMessage GetLastSyncedInhalerEventRequest (string evvitoDeviceId)
		{
			// Appends "/lastSyncForDevice/" and the device id to the InhalerEvent path.
			return new HttpRequestMessage (HttpMethod.Get, getUri(ApiConstants.InhalerEvent) + "/lastSyncForDevice/" + evvitoDeviceId);
		}

		public HttpRequestMessage GetPatientsForAccountRequest()
		{
			return new HttpRequestMessage (HttpMethod.Get, getUri (ApiConstants.AccountPatients));
		}

		public string GetCreateEvviToDeviceRequestUri ()
		{
			return getUri (ApiConstants.EvviToDevices);
		}

		public string GetCreateUserDeviceRequestUri ()
		{
			return getUri (ApiConstants.UserDevices);
		}
			
		public string GetDeleteUserDeviceRequestUri (UserDevice device)
		{
			return string.Format ("{0}/{1}", getUri (ApiConstants.UserDevices), device.Id);
		}

		public string GetCreateInhalerEventsRequestUri ()
		{
			return getUri (ApiConstants.CreateInhalerEvents);
		}

		/// <summary>
		/// Plain concatenation, so any separating slash must already be part of BaseUrl or apiPath.
		/// </summary>
		private string getUri (string apiPath) 
		{
      return string.Format ("{0}{1}", ApiConstants.BaseUrl, apiPath);
		}

		/// <summary>
		/// Puts exactly one slash between the path and the id; the id is inserted without URL
		/// encoding.
		/// </summary>
		private string getUriWithPathParameter(string apiPath, string deviceId) 
		{
			return string.Format ("{0}{1}/{2}", ApiConstants.BaseUrl, apiPath, deviceId);
		}
	}
}
