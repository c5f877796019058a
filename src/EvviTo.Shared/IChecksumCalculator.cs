/*
 * Contract that computes a single-byte checksum over an input array.
 */
namespace EvviTo.Shared {
	public interface IChecksumCalculator {
		byte CalculateChecksum (byte[] input);
	}
}
