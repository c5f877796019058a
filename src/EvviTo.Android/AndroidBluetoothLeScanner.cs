/*
 * Runs a Bluetooth LE scan and publishes each newly seen device whose name contains "Pelralor" as
 * an EvviToDevice. Start, stop and the scan callback all share scanningLock, so the scanning flag,
 * device list and subject change together.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using Android.Bluetooth;
using Android.Runtime;
using EvviTo.Shared;

namespace EvviTo.Android
{
	public class AndroidBluetoothLeScanner : Java.Lang.Object, BluetoothAdapter.ILeScanCallback, IBluetoothLeScanner {
		private readonly BluetoothAdapter bluetoothAdapter;
		private Subject<EvviToDevice> availableDevicesSubject;
		private bool isScanning;
		private List<BluetoothDevice> discoveredDevices;
		private object scanningLock = new object();

		public AndroidBluetoothLeScanner(BluetoothAdapter bluetoothAdapter) {
			this.bluetoothAdapter = bluetoothAdapter;
		}

		/// <summary>
		/// If a scan is already running, the same subject is returned and no second scan starts.
		/// Each new scan starts with a fresh subject and an empty list.
		/// </summary>
		public IObservable<EvviToDevice> StartScanning() {
			lock (scanningLock) {
				if (!isScanning) {
					isScanning = true;
					availableDevicesSubject = new Subject<EvviToDevice>();
					discoveredDevices = new List<BluetoothDevice>();
					bluetoothAdapter.StartLeScan(this);
				}
				return availableDevicesSubject;
			}
		}

		public void StopScanning() {
			lock (scanningLock) {
				if(isScanning) {
					isScanning = false;
					bluetoothAdapter.StopLeScan(this);
				}
			}
		}

		/// <summary>
		/// Devices are deduplicated by address, and devices with a null name are skipped. The
		/// subject completes only when a callback arrives after StopScanning.
		/// </summary>
		public void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord) {
			lock (scanningLock) {
				if (isScanning) {
					if (IsDeviceAwaitingDiscovery(device) && IsPelralorDevice(device)) {
						discoveredDevices.Add(device);
						PublishNewDeviceFound(device);
					}
				} else {
					availableDevicesSubject.OnCompleted();
				}
			}
		}

		private bool IsDeviceAwaitingDiscovery(BluetoothDevice device) {
			return !discoveredDevices.Exists((BluetoothDevice d) => d.Address == device.Address);
		}

		private bool IsPelralorDevice(BluetoothDevice device) {
			return device.Name != null && device.Name.Contains("Pelralor");
		}

		private void PublishNewDeviceFound(BluetoothDevice device) {
			var newEvviToDevice = new EvviToDevice(device.Name);
			// The Bluetooth address serves as both DeviceId and MacAddress, which lets the device
			// finder resolve it later.
			newEvviToDevice.DeviceId = device.Address;
			newEvviToDevice.MacAddress = device.Address;
			availableDevicesSubject.OnNext(newEvviToDevice);
		}
	}
}
