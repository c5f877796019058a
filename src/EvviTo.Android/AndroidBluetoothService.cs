/*
 * Implements the shared Bluetooth service's device hooks with the Android adapter from
 * BluetoothManager and the injected LE scanner. Pairing and UI scheduling are passed to the base
 * class.
 */
using System;
using Android.Bluetooth;
using EvviTo.Shared;
using EvviTo.Shared.Exceptions;
using EvviTo.Shared.Services;

namespace EvviTo.Android {
	public class AndroidBluetoothService : BluetoothService {
		private BluetoothAdapter bluetoothAdapter;
		private readonly IBluetoothLeScanner bluetoothLeScanner;

		public AndroidBluetoothService(BluetoothManager bluetoothManager, IBluetoothLeScanner bluetoothLeScanner, IBluetoothPairing bluetoothPairing, ISchedulers schedulers) : base(bluetoothPairing, schedulers) {
			this.bluetoothLeScanner = bluetoothLeScanner;
			this.bluetoothAdapter = bluetoothManager.Adapter;
		}

		/// <summary>
		/// A null adapter means the device has no Bluetooth, so this throws
		/// BluetoothNotSupportedException instead of returning false.
		/// </summary>
		protected override bool IsBluetoothEnabledOnDevice() {
			if (bluetoothAdapter == null) {
				throw new BluetoothNotSupportedException();
			}

			return bluetoothAdapter.IsEnabled;
		}

		protected override bool EnableBluetoothOnDevice() {
			// Returns whether the adapter accepted the request to turn Bluetooth on.
			return bluetoothAdapter.Enable();
		}

		protected override IObservable<EvviToDevice> StartScanForAvailableDevicesOnDevice() {
			return bluetoothLeScanner.StartScanning();
		}

		protected override void StopScanForAvailableDevicesOnDevice() {
			bluetoothLeScanner.StopScanning();
		}

		/// <summary>
		/// Reads the local adapter's own hardware address.
		/// </summary>
		protected override string GetCurrentDeviceMacAddressFromDevice () {
			return bluetoothAdapter.Address;
		}
	}
}
