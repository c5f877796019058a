/*
 * Wraps each API call as an observable. The request factory supplies the request or URI, the HTTP
 * client sends it, and the response processor turns the response into a value or an error. Each
 * task is converted with ToObservable and then flattened with SelectMany, because each processor
 * method itself returns an observable. Login has one side effect: once the response has been
 * parsed successfully, the returned token becomes the shared client's default Authorization
 * header, so later calls carry it.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace EvviTo.Shared
{
	public class EvviToApiClient : IEvviToApiClient
	{
		private IHttpClient httpClient;
		private IHttpRequestFactory httpRequestFactory;
		private IHttpResponseProcessor httpResponseProcessor;

    public EvviToApiClient (IHttpClient httpClient, IHttpRequestFactory httpRequestFactory, IHttpResponseProcessor httpResponseProcessor)
		{
			this.httpResponseProcessor = httpResponseProcessor;
			this.httpRequestFactory = httpRequestFactory;
			this.httpClient = httpClient;
		}

		public IObservable<User> Login (User user)
		{
			// The request is sent as soon as Login is called, not when someone subscribes; a late
			// subscriber still gets the single result because a task-based observable replays its
			// outcome.
			var request = httpRequestFactory.GetLoginRequest (user);
			return httpClient.SendAsync (request)
				.ToObservable()
				.SelectMany(response => httpResponseProcessor.GetAuthenticatedUser(response, user))
				.Do (authUser => {
					httpClient.AddAuthTokenToHeaders (authUser.AuthToken);
				});
		}

		public IObservable<EvviToDevice> GetDevice (string deviceId)
		{
			var request = httpRequestFactory.GetEvviToDeviceRequest (deviceId);
			return httpClient.SendAsync (request)
				.ToObservable ()
				.SelectMany (response => httpResponseProcessor.GetEvviToDevice (response));
		}
			
		public IObservable<List<Patient>> GetPatientsForAccount()
		{
			var request = httpRequestFactory.GetPatientsForAccountRequest ();
			return httpClient.SendAsync (request)
				.ToObservable ()
				.SelectMany (response => httpResponseProcessor.GetPatientsForAccount (response));
		}

		public IObservable<System.Reactive.Unit> AddDevice(EvviToDevice device) 
		{
			var deviceUri = httpRequestFactory.GetCreateEvviToDeviceRequestUri ();
			// Posts the device as JSON, and only a Created status counts as success.
			return httpClient.PostAsync (deviceUri, device)
				.ToObservable ()
				.SelectMany (response => httpResponseProcessor.CheckCreatedEntitySuccesfully (response));
		}
			
		/// <summary>
		/// Unlike the EvviToDevice overload, this one also treats Conflict as success, so the
		/// stream completes normally for a 409 response.
		/// </summary>
		public IObservable<System.Reactive.Unit> AddDevice(UserDevice device) 
		{
			var deviceUri = httpRequestFactory.GetCreateUserDeviceRequestUri ();
			return httpClient.PostAsync (deviceUri, device)
				.ToObservable ()
				.SelectMany (response => httpResponseProcessor.CheckAddUserDeviceOperationSuccessful (response));
		}

		public IObservable<System.Reactive.Unit> AddInhalerEvents(List<InhalerEvent> inhalerEvents) 
		{
			var inhalerEventsUri = httpRequestFactory.GetCreateInhalerEventsRequestUri ();
			return httpClient.PostAsync (inhalerEventsUri, inhalerEvents)
				.ToObservable ()
				.SelectMany (response => httpResponseProcessor.CheckCreatedEntitySuccesfully(response));
		}
			
		public IObservable<System.Reactive.Unit> DeleteDevice(UserDevice device) 
		{
			var deviceUri = httpRequestFactory.GetDeleteUserDeviceRequestUri (device);
			// For a delete, success is an OK status rather than Created.
			return httpClient.DeleteAsync (deviceUri)
				.ToObservable ()
				.SelectMany (response => httpResponseProcessor.CheckOperationSuccessful(response));
		}

		public IObservable<List<PairedDevice>> GetDevices(int patientId)
		{
			var request = httpRequestFactory.GetPairedDevicesRequest (patientId);
			// A NotFound response becomes an empty list instead of an error.
			return httpClient.SendAsync (request)
				.ToObservable ()
				.SelectMany (response => httpResponseProcessor.GetPairedDevices(response));
		}

		public IObservable<InhalerEvent> GetLastSyncedInhalerEvent(string evvitoDeviceId)
		{
			var inhalerEventUri = httpRequestFactory.GetLastSyncedInhalerEventRequest(evvitoDeviceId);
			// Emits null when the server answers NotFound, so callers must handle a null event.
			return httpClient.SendAsync(inhalerEventUri)
				.ToObservable()
				.SelectMany(response => httpResponseProcessor.GetLastSyncedInhalerEvent(response));	
		}
	}
}
