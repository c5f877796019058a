/*
 * Adapts the GATT callback to the shared device-operations contract. Connect first resolves the
 * device through the finder, giving up after 60 seconds, and then starts the GATT connection.
 * Every other operation goes straight to the same callback instance, so it works only on the
 * connection that Connect set up.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using Android.Bluetooth;
using EvviTo.Shared;

namespace EvviTo.Android
{
    public class AndroidBluetoothDeviceOperations : IBluetoothDeviceOperations {
		private readonly AndroidBluetoothLeDeviceFinder deviceFinder;
		private readonly AndroidBluetoothGattCallback gattCallback;

		public AndroidBluetoothDeviceOperations(AndroidBluetoothLeDeviceFinder deviceFinder, AndroidBluetoothGattCallback gattCallback) {
			this.gattCallback = gattCallback;
			this.deviceFinder = deviceFinder;
		}

		/// <summary>
		/// The GATT connection starts only after FindDevice emits. A timeout or finder error is
		/// rethrown as is, so the caller's observable fails without a connection attempt.
		/// Completion comes from the callback after service discovery, not when the link comes up.
		/// </summary>
		public IObservable<Unit> Connect(EvviToDevice device) {
			return deviceFinder
				.FindDevice(device)
				.Timeout(TimeSpan.FromSeconds(60))
				.Catch((Exception exception) => OnErrorFindingDevice(exception))
				.SelectMany((BluetoothDevice foundDevice) => gattCallback.ConnectToDevice(foundDevice));
		}

		private IObservable<BluetoothDevice> OnErrorFindingDevice(Exception ex) {
			return Observable.Throw<BluetoothDevice>(ex);
		}

		public IObservable<Unit> Disconnect() {
			return gattCallback.Disconnect();
		}

		public IObservable<List<InhalerEvent>> GetLatestEvents(int numberOfEvents) {
			return gattCallback.GetLatestEvents(numberOfEvents);
		}

		public IObservable<DeviceEventHistory> GetDeviceEventHistory() {
			return gattCallback.GetDeviceEventHistory();
		}

		public IObservable<Unit> SendCommand(byte[] commandMessage) {
			return gattCallback.SendCommand(commandMessage);
		}
	}
}
