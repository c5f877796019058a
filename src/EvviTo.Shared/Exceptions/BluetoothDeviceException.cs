/*
 * Exception for Bluetooth device failures, created with or without an inner cause.
 */
namespace EvviTo.Shared {
	using System;

	public class BluetoothDeviceException : Exception {
		public BluetoothDeviceException(string message) : base(message) {}
		public BluetoothDeviceException(string message, Exception cause) : base(message, cause) {}
	}
}
