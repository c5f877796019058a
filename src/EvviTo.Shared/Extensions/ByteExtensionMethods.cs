/*
 * Splits a byte into nibbles; for example, 0xA7 gives a high nibble of 0x0A and a low nibble of
 * 0x07.
 */
namespace EvviTo.Shared {
	public static class ByteExtensionMethods {
		public static byte GetLowNibble(this byte byteToConvert) {
			return (byte)(byteToConvert & 0x0f);
		}

		public static byte GetHighNibble(this byte byteToConvert) {
			return (byte)((byteToConvert & 0xf0) >> 4);
		}
	}
}
