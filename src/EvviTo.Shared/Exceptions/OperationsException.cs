/*
 * Exception wrapping a failed operation's cause under a descriptive message.
 */
namespace EvviTo.Shared.Exceptions {
	using System;

	public class OperationsException : Exception {
		public OperationsException(string message, Exception innerException) : base(message, innerException) {
		}
	}
}
