/*
 * Exception with no message, signalling that no patients were found.
 */
namespace EvviTo.Shared {
	using System;

	public class NoPatientsFoundException : Exception {
		public NoPatientsFoundException() {
		}
	}
}
