/*
 * Exception with no message, for a device already paired with another patient.
 */
namespace EvviTo.Shared.Exceptions {
	using System;

	public class EvviToDevicePairedWithAnotherPatientException : Exception {
		public EvviToDevicePairedWithAnotherPatientException() {
		}
	}
}
