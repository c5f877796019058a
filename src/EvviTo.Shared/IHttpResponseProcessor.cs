/*
 * Turns successful HTTP responses into typed results or Unit completion signals, each wrapped in
 * an observable, so callers can chain them after a request.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Reactive;

namespace EvviTo.Shared
{
	public interface IHttpResponseProcessor
	{
		/// <summary>
		/// Takes the original user alongside the response, so the authenticated result can be built
		/// from both.
		/// </summary>
		IObservable<User> GetAuthenticatedUser(HttpResponseMessage responseMessage, User user);
		IObservable<EvviToDevice> GetEvviToDevice(HttpResponseMessage successfulResponse);
		IObservable<Unit> CheckCreatedEntitySuccesfully(HttpResponseMessage successfulResponse);
		IObservable<Unit> CheckOperationSuccessful(HttpResponseMessage successfulResponse);
		IObservable<Unit> CheckAddUserDeviceOperationSuccessful(HttpResponseMessage successfulResponse);
		IObservable<List<PairedDevice>> GetPairedDevices(HttpResponseMessage successfulResponse);
		IObservable<InhalerEvent> GetLastSyncedInhalerEvent(HttpResponseMessage successfulResponse);
		IObservable<List<Patient>> GetPatientsForAccount(HttpResponseMessage successfulResponse);
	}
}
