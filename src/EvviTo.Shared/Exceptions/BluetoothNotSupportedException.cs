/*
 * Exception for Bluetooth being unsupported, with or without a message.
 */
namespace EvviTo.Shared.Exceptions {
	using System;

	public class BluetoothNotSupportedException : Exception {
		public BluetoothNotSupportedException() {}

		public BluetoothNotSupportedException(string message) : base(message) {}
	}
}
