/*
 * Resolves a saved device to an Android BluetoothDevice by its DeviceId address, without scanning.
 * GetRemoteDevice runs as soon as FindDevice is called, not when the observable is subscribed.
 */
using System;
using System.Reactive.Linq;
using Android.Bluetooth;
using EvviTo.Shared;

namespace EvviTo.Android {
	public class AndroidBluetoothLeDeviceFinder {
		private readonly BluetoothAdapter bluetoothAdapter;

		public AndroidBluetoothLeDeviceFinder(BluetoothAdapter bluetoothAdapter) {
			this.bluetoothAdapter = bluetoothAdapter;
		}

		public IObservable<BluetoothDevice> FindDevice(EvviToDevice deviceToFind) {
			return Observable.Return(bluetoothAdapter.GetRemoteDevice(deviceToFind.DeviceId));
		}
	}
}
