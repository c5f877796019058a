/*
 * The model and manufacturer of the mobile device.
 */
namespace EvviTo.Shared.Services {
	public interface IMobileDeviceService {
		string Model { get; }
		string Manufacturer { get; }
	}
}
