/*
 * Exception for failures storing events on the server, with the cause.
 */
namespace EvviTo.Shared {
	using System;

	public class ErrorStoringEventsOnServerException : Exception {
		public ErrorStoringEventsOnServerException(string message, Exception cause) : base(message, cause) {
		}
	}
}
