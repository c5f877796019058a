/*
 * Contract that decides whether a complete device reply is acceptable.
 */
namespace EvviTo.Shared {
	public interface IBluetoothResponseValidator {
		bool ValidateCommandResponse(byte[] commandResponse);
	}
}
