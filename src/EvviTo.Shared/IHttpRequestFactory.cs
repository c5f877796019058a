/*
 * Builds HTTP request messages for reads. For create and delete calls it builds only URIs, which
 * go to the client's PostAsync and DeleteAsync.
 */
using System.Net.Http;

namespace EvviTo.Shared {
	public interface IHttpRequestFactory {
		HttpRequestMessage GetPatientsForAccountRequest ();
		HttpRequestMessage GetLoginRequest(User user);
		HttpRequestMessage GetEvviToDeviceRequest(string deviceId);
		HttpRequestMessage GetPairedDevicesRequest(int patientId);
		HttpRequestMessage GetLastSyncedInhalerEventRequest(string deviceId);
		string GetCreateEvviToDeviceRequestUri ();
		string GetCreateUserDeviceRequestUri ();
		string GetDeleteUserDeviceRequestUri (UserDevice device);
		string GetCreateInhalerEventsRequestUri();
	}
}
