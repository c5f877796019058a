/*
 * Exception for failures retrieving events from a device, with the underlying cause.
 */
namespace EvviTo.Shared {
	using System;

	public class ErrorRetrievingEventsFromDeviceException : Exception {
		public ErrorRetrievingEventsFromDeviceException(string message, Exception cause) : base(message, cause) {
		}
	}
}
