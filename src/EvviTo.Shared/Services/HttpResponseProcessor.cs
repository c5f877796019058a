/*
 * Turns raw HTTP responses into observables of parsed values, choosing the outcome by status code.
 * The expected success status gives a value, read from the JSON body where there is one. For
 * lookups, NotFound gives null or an empty list instead of an error. Any other status reads the
 * body as an error document and signals ApiErrorResponseException, which carries the first message
 * and the status code. Each returned observable emits at most one value.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Collections.Generic;
using EvviTo.Shared.Exceptions;

namespace EvviTo.Shared
{
	public class HttpResponseProcessor : IHttpResponseProcessor
	{
		public IObservable<User> GetAuthenticatedUser(HttpResponseMessage responseMessage, User user) 
		{
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK) {
				return responseMessage.Content.ReadAsStringAsync ().ToObservable ()
					.Select (content => new User.Builder (user.EmailAddress).Password (user.Password).AuthToken (GetAuthToken (content)).Build ());
			} else {
				return this.GetErrorResponse<User>(responseMessage);
			}
		}

		private string GetAuthToken(string content) {
			// Expects a JSON object with a Token property; if that property is missing, the token
			// is null.
			return JsonConvert.DeserializeObject<AuthenticationToken> (content).Token;
		}

		public IObservable<EvviToDevice> GetEvviToDevice(HttpResponseMessage responseMessage) 
		{
			// A missing device is treated as a normal answer: the stream emits null and completes
			// rather than failing.
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.NotFound) {
				return Observable.Return<EvviToDevice> (null);
			} else if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK) {
				return responseMessage.Content.ReadAsStringAsync ().ToObservable ()
					.Select (content => JsonConvert.DeserializeObject<EvviToDevice> (content));
			} else {
				return this.GetErrorResponse<EvviToDevice>(responseMessage);
			}
		}

		public IObservable<System.Reactive.Unit> CheckCreatedEntitySuccesfully(HttpResponseMessage responseMessage) 
		{
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.Created) {
				return Observable.Return(new System.Reactive.Unit());
			} else {
				return this.GetErrorResponse<System.Reactive.Unit>(responseMessage);
			}
		}

		public IObservable<System.Reactive.Unit> CheckOperationSuccessful(HttpResponseMessage responseMessage) 
		{
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK) {
				return Observable.Return(new System.Reactive.Unit());
			} else {
				return this.GetErrorResponse<System.Reactive.Unit>(responseMessage);
			}
		}

		public IObservable<System.Reactive.Unit> CheckAddUserDeviceOperationSuccessful(HttpResponseMessage responseMessage) 
		{
			// Conflict is accepted alongside Created, so a 409 response emits Unit exactly as a
			// 201 does.
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.Created || responseMessage.StatusCode == System.Net.HttpStatusCode.Conflict)
			{
				return Observable.Return(new System.Reactive.Unit());
			} else {
				return this.GetErrorResponse<System.Reactive.Unit>(responseMessage);
			}
		}


		public IObservable<List<PairedDevice>> GetPairedDevices(HttpResponseMessage responseMessage) 
		{
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.NotFound) {
				// NotFound means no paired devices: the stream emits an empty list.
				return Observable.Return(new List<PairedDevice>());
			} else if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK) {
				return responseMessage.Content.ReadAsStringAsync().ToObservable()
					.Select(content => JsonConvert.DeserializeObject<List<PairedDevice>>(content));
			} else {
				return this.GetErrorResponse<List<PairedDevice>>(responseMessage);	
			}
		}

		private IObservable<T> GetErrorResponse<T>(HttpResponseMessage responseMessage) 
		{
			// The body is read first so its error text is available, and then the stream is
			// replaced with an error. If deserializing the body throws, that exception reaches
			// subscribers instead of ApiErrorResponseException.
			return responseMessage.Content.ReadAsStringAsync ().ToObservable().SelectMany(errorContent => Observable.Throw<T>(new ApiErrorResponseException(GetErrorMessage(errorContent), responseMessage.StatusCode)));
		}

		public IObservable<InhalerEvent> GetLastSyncedInhalerEvent(HttpResponseMessage responseMessage) 
		{
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.NotFound) {
				return Observable.Return<InhalerEvent> (null);
			} else if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK) {
				return responseMessage.Content.ReadAsStringAsync ().ToObservable ()
					.Select (content => JsonConvert.DeserializeObject<InhalerEvent> (content));
			} else {
				return this.GetErrorResponse<InhalerEvent>(responseMessage);
			}
		}

		public IObservable<List<Patient>> GetPatientsForAccount(HttpResponseMessage responseMessage)
		{
			// There is no NotFound case here, so any status other than OK, including 404, becomes
			// an error.
			if (responseMessage.StatusCode == System.Net.HttpStatusCode.OK) {
				return responseMessage.Content.ReadAsStringAsync().ToObservable()
					.Select(content => JsonConvert.DeserializeObject<List<Patient>>(content));
			} else {
				return this.GetErrorResponse<List<Patient>> (responseMessage);	
			}
		}

		private string GetErrorMessage(string errorContent) {
			// Only the first entry of errors becomes the message; for example, {"errors":["Invalid
			// login","x"]} gives "Invalid login".
			return JsonConvert.DeserializeObject <ErrorResponse> (errorContent).errors [0];
		}
	}
}
