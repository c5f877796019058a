/*
 * Base class for platform Bluetooth access. Subclasses supply enabling, scanning and the MAC
 * address lookup. This class tracks whether a scan is running, raises the change notification for
 * IsBluetoothEnabled, and delivers pairing results on the UI thread. Starting and stopping a scan
 * share one lock, so the flag and the platform call change together.
 */
namespace EvviTo.Shared.Services {
	using System;
	using System.Reactive;
	using System.Reactive.Linq;
	using Exceptions;

	public abstract class BluetoothService : PropertyChangedNotifier, IBluetoothService {
		private IBluetoothPairing bluetoothPairing;
		private readonly ISchedulers schedulers;

		protected abstract bool IsBluetoothEnabledOnDevice();

		protected abstract IObservable<EvviToDevice> StartScanForAvailableDevicesOnDevice();

		protected abstract void StopScanForAvailableDevicesOnDevice();

		protected abstract bool EnableBluetoothOnDevice();

		protected abstract string GetCurrentDeviceMacAddressFromDevice();

		/// <summary>
		/// Guards IsScanningForDevices together with the platform start and stop calls.
		/// </summary>
		private object scanningLock = new object();
		
		public BluetoothService(IBluetoothPairing bluetoothPairing, ISchedulers schedulers) {
			this.schedulers = schedulers;
			this.bluetoothPairing = bluetoothPairing;
		}

		/// <summary>
		/// IsBluetoothEnabled is read from the platform on each access, so nothing notifies on its
		/// own; this raises the change by name.
		/// </summary>
		public void RaiseIsBluetoothEnabledPropertyChanged() {
			RaisePropertyChanged("IsBluetoothEnabled");
		}

		public string CurrentDeviceMacAddress {
			get {
				return GetCurrentDeviceMacAddressFromDevice();
			}
		}

		public bool IsScanningForDevices {
			get;
			private set;
		}

		public bool IsBluetoothEnabled {
			get {
				return IsBluetoothEnabledOnDevice();
			}
		}

		public bool EnableBluetooth() {
			return EnableBluetoothOnDevice();
		}

		public IObservable<EvviToDevice> ScanForAvailableDevices() {
			lock (scanningLock) {
				// The flag is set before the platform scan starts; the lock covers only obtaining
				// the observable, not later subscription.
				this.IsScanningForDevices = true;
				return StartScanForAvailableDevicesOnDevice();
			}
		}

		public void StopScanningForAvailableDevices() {
			StopScanning();
		}

		private void StopScanning() {
			lock (scanningLock) {
				IsScanningForDevices = false;
				StopScanForAvailableDevicesOnDevice();
			}
		}

		public IObservable<Unit> PairWithDevice(EvviToDevice device) {
			// Pairing results and errors are delivered on the UI thread scheduler.
			return bluetoothPairing.PairWithDevice(device)
									.ObserveOn(schedulers.UIThread);
		}
	}
}
