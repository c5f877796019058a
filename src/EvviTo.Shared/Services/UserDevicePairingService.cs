/*
 * Starts a pairing for this phone and shares it with callers. It builds a UserDevice named from
 * manufacturer and model, with the Bluetooth MAC address. It runs the pairing service's chain and
 * publishes it as a hot observable, connected at once so it runs even with no subscriber.
 * IsPairing is true while the latest published pairing is held; success or failure clears it.
 */
namespace EvviTo.Shared.Services {
	using System;
	using System.Reactive;
	using System.Reactive.Linq;
	using System.Reactive.Subjects;

	public class UserDevicePairingService : IUserDevicePairingService {
		private IDevicePairingService devicePairingService;
		private IMobileDeviceService mobileDeviceService;
		private IBluetoothService bluetoothService;
		private IConnectableObservable<Unit> mostRecentPairingObservable;

		public bool IsPairing {
			get {
				return mostRecentPairingObservable != null;
			}
		}

		public IObservable<Unit> MostRecentPairingObservable {
			get {
				return mostRecentPairingObservable;
			}
		}

		public UserDevicePairingService(IDevicePairingService devicePairingService, IMobileDeviceService mobileDeviceService, IBluetoothService bluetoothService) {
			this.bluetoothService = bluetoothService;
			this.mobileDeviceService = mobileDeviceService;
			this.devicePairingService = devicePairingService;
		}

		public IObservable<Unit> PairWithEvviToDevice(EvviToDevice evviToDevice) {
			var userDevice = new UserDevice.Builder(GetDeviceName())
								.MacAddress(bluetoothService.CurrentDeviceMacAddress)
								.Build();

			// Success values and errors both reset the held observable; errors are then rethrown
			// unchanged.
			var pairingObservable = devicePairingService.PairWithEvviToDevice(evviToDevice, userDevice).Do(unit => ResetPairingObservable())
												   .Catch<Unit, Exception>(ex => HandlePairingError(ex));

			// Publish shares one run; a subscriber arriving after a value was emitted does not
			// receive it.
			mostRecentPairingObservable = pairingObservable.Publish();
			mostRecentPairingObservable.Connect();

			// A new call replaces the field without disconnecting an earlier pairing.
			return mostRecentPairingObservable;
		}

		private IObservable<Unit> HandlePairingError(Exception ex) {
			ResetPairingObservable();
			return RethrowOriginalError(ex);
		}

		private void ResetPairingObservable () {
			mostRecentPairingObservable = null;
		}

		private IObservable<Unit> RethrowOriginalError(Exception ex) {
			return Observable.Throw<Unit>(ex);
		}

		public string GetDeviceName() {
			// For example, manufacturer "Maker" and model "X1" give "Maker X1".
			return string.Format("{0} {1}", mobileDeviceService.Manufacturer, mobileDeviceService.Model);
		}
	}
}
