/*
 * Contracts for building device command bytes and running device operations. Each operation
 * returns an observable that completes or fails when the device responds.
 */
using System;
using System.Collections.Generic;
using System.Reactive;

namespace EvviTo.Shared {

	public interface IBluetoothDeviceMessageFactory {
		byte[] GetSetNameCommandMessage (EvviToDevice device);
		byte[] GetSetDateTimeCommandMessage ();
		byte[] GetRetrieveEventHistoryCommand ();
		byte[] GetLatestEventsCommand (int numberOfEventsToRetrieve);
	}

	/// <summary>
	/// These byte values are what the GATT callback reads at index 2 of a command to spot a
	/// latest-events request.
	/// </summary>
	public enum BluetoothCommandDirective : byte { EraseDataRecords = 1, SetUserName = 2, SetDateTime = 3, RetrieveLatestEvents = 7, RetrieveEventHistory = 8 }

	public interface IBluetoothDeviceOperations {
		IObservable<Unit> Connect(EvviToDevice device);

		IObservable<Unit> SendCommand(byte[] commandMessage);

		IObservable<Unit> Disconnect();

		IObservable<List<InhalerEvent>> GetLatestEvents(int numberOfEvents);

		IObservable<DeviceEventHistory> GetDeviceEventHistory();
	}
}
