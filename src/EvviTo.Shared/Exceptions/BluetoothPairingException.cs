/*
 * Exception with no message, signalling that Bluetooth pairing failed.
 */
namespace EvviTo.Shared.Exceptions {
	using System;

	public class BluetoothPairingException : Exception {
		public BluetoothPairingException() {
		}
	}
}
