/*
 * Web API client contract covering login, patients, devices, paired devices and inhaler events.
 * Each call returns an observable that emits the parsed result, or Unit when nothing is returned.
 */
using System;
using System.Collections.Generic;
using System.Reactive;

namespace EvviTo.Shared {
	public interface IEvviToApiClient {
		IObservable<User> Login (User user);
		IObservable<EvviToDevice> GetDevice(string deviceId);
		IObservable<List<Patient>> GetPatientsForAccount();
		IObservable<Unit> AddDevice(EvviToDevice device);
		IObservable<Unit> AddDevice (UserDevice device);
		IObservable<Unit> DeleteDevice (UserDevice device);
		IObservable<List<PairedDevice>> GetDevices (int patientId);
		IObservable<InhalerEvent> GetLastSyncedInhalerEvent(string evvitoDeviceId);
		IObservable<Unit> AddInhalerEvents (List<InhalerEvent> inhalerEvents);
	}
}
