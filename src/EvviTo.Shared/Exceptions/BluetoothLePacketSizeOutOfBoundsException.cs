/*
 * Exception with no message, for a packet size outside the allowed range.
 */
namespace EvviTo.Shared {
	using System;

	public class BluetoothLePacketSizeOutOfBoundsException : Exception {
		public BluetoothLePacketSizeOutOfBoundsException() { }
	}
}
