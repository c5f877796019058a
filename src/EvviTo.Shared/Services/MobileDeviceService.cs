/*
 * Holds the phone's model and manufacturer given at construction, read-only afterwards.
 */
namespace EvviTo.Shared.Services {

	public class MobileDeviceService : IMobileDeviceService {
		public MobileDeviceService(string model, string manufacturer) {
			Manufacturer = manufacturer;
			Model = model;
		}

		public string Model {
			get;
			private set;
		}
		
		public string Manufacturer {
			get;
			private set;
		}
	}
}
