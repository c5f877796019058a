/*
 * Exception for failures storing events, keeping the underlying cause as inner.
 */
namespace EvviTo.Shared {
	using System;

	public class ErrorStoringEventsException : Exception {
		public ErrorStoringEventsException(string message, Exception cause) : base(message, cause) {}
	}
}
