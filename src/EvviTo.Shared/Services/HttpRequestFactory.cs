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
			HttpRequestMessage httpRequestMessage  = new HttpRequestMessage (HttpMethod.Post, getUri ("account/login"));
			httpRequestMessage.Headers.Add ("email", user.EmailAddress);
			httpRequestMessage.Headers.Add ("password", user.Password);
			return httpRequestMessage;
		}

		public HttpRequestMessage GetEvviToDeviceRequest (string deviceId)
		{
			return new HttpRequestMessage (HttpMethod.Get, getUriWithPathParameter ("evviToDevices", deviceId));
		}

		public HttpRequestMessage GetPairedDevicesRequest (int patientId)
		{
			return new HttpRequestMessage (HttpMethod.Get, getUri ("pairedDevices") + "/" + patientId);
		}

		public HttpRequestMessage GetLastSyncedInhalerEventRequest (string evvitoDeviceId)
		{
			return new HttpRequestMessage (HttpMethod.Get, getUri("inhalerEvent") + "/lastSyncForDevice/" + evvitoDeviceId);
		}

		public HttpRequestMessage GetPatientsForAccountRequest()
		{
			return new HttpRequestMessage (HttpMethod.Get, getUri ("patient/account"));
		}

		public string GetCreateEvviToDeviceRequestUri ()
		{
			return getUri ("evviToDevices");
		}

		public string GetCreateUserDeviceRequestUri ()
		{
			return getUri ("userDevices");
		}
			
		public string GetDeleteUserDeviceRequestUri (UserDevice device)
		{
			return string.Format ("{0}/{1}", getUri ("userDevices"), device.Id);
		}

		public string GetCreateInhalerEventsRequestUri ()
		{
			return getUri ("inhalerEvent/addEvents");
		}

		private string getUri (string apiPath) 
		{
      return string.Format ("{0}{1}", ApiConstants.BaseUrl, apiPath);
		}

		private string getUriWithPathParameter(string apiPath, string deviceId) 
		{
			return string.Format ("{0}{1}/{2}", ApiConstants.BaseUrl, apiPath, deviceId);
		}
	}
}
