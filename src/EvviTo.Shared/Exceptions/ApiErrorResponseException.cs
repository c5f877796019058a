/*
 * Exception for an API error, carrying the message and the HttpStatusCode passed to its
 * constructor for handlers to branch on.
 */
namespace EvviTo.Shared.Exceptions {
	using System;
	using System.Net;

	public class ApiErrorResponseException : Exception {
		public HttpStatusCode HttpStatusCode {
			get;
			private set;
		}

		public ApiErrorResponseException (string message, HttpStatusCode statusCode) : base (message) {
			HttpStatusCode = statusCode;
		}
	}
}
