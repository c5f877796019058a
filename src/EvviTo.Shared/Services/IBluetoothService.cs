/*
 * Bluetooth contract with change notification: reports and enables the adapter, streams scanned
 * devices until scanning stops, and pairs with a device.
 */
namespace EvviTo.Shared.Services {
	using System;
	using System.ComponentModel;
	using System.Reactive;

	public interface IBluetoothService : INotifyPropertyChanged {
		void RaiseIsBluetoothEnabledPropertyChanged();
		string CurrentDeviceMacAddress { get; }
		bool IsBluetoothEnabled { get; }
		bool EnableBluetooth();
		IObservable<EvviToDevice> ScanForAvailableDevices();
		void StopScanningForAvailableDevices();
		IObservable<Unit> PairWithDevice(EvviToDevice device);
	}
}
