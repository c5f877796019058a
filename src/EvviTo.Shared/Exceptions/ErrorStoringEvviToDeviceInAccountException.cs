/*
 * Exception whose message comes with the EvviToDevice that could not be stored, so handlers can
 * read Device.
 */
namespace EvviTo.Shared.Exceptions {
	using System;

	public class ErrorStoringEvviToDeviceInAccountException : Exception {
		public EvviToDevice Device {
			get;
			private set;
		}

		public ErrorStoringEvviToDeviceInAccountException(string message, EvviToDevice device) : base(message) {
			Device = device; 
		}
	}
}
