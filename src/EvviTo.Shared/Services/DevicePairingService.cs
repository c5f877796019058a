/*
 * Pairs the phone with an inhaler device and records the pairing with the API.
 * PairWithEvviToDevice names the device from a fixed prefix and the patient's first name. It then
 * looks the device up on the server, rejecting it if another patient owns it, and pairs over
 * Bluetooth. It adds the device to the patient when the server had none, registers the user
 * device, and saves the patient's paired devices to the local store. A failure at any step
 * triggers a delete of the user device and rethrows the original error.
 */
namespace EvviTo.Shared.Services {
	using System;
	using System.Collections.Generic;
	using System.Reactive;
	using System.Reactive.Linq;
	using Exceptions;

	public class DevicePairingService : IDevicePairingService {
		private const string DeviceNameBasePrefix = "Pelralor";
		/// <summary>
		/// First names longer than this are cut to their first 8 characters in the device name.
		/// </summary>
		private const int PatientFirstNameMaxLength = 8;
		private IEvviToApiClient apiClient;
		private IBluetoothService bluetoothService;
		private IPatientService patientService;
		private readonly ISchedulers schedulers;
		private readonly IPairedDeviceLocalStore pairedDeviceLocalStore;

		public DevicePairingService (
			IEvviToApiClient apiClient,
			IBluetoothService bluetoothService,
			IPatientService patientService,
			ISchedulers schedulers,
			IPairedDeviceLocalStore pairedDeviceLocalStore) {
			this.pairedDeviceLocalStore = pairedDeviceLocalStore;
			this.schedulers = schedulers;
			this.patientService = patientService;
			this.bluetoothService = bluetoothService;
			this.apiClient = apiClient;
		}

		public IObservable<Unit> PairWithEvviToDevice (EvviToDevice evviToDevice, UserDevice userDevice) {
			// Captured by the lambdas below to carry the server lookup result to the storing step.
			EvviToDevice theStoredDevice = null;
			var patientId = patientService.CurrentPatient.PatientId;

			// Both input objects are changed at call time, before anything subscribes to the
			// returned chain.
			userDevice.EvviToDeviceId = evviToDevice.DeviceId;
			SetDeviceName(evviToDevice);

			return GetStoredDevice(patientId, evviToDevice.DeviceId)
				.SelectMany(storedDevice => {
					theStoredDevice = storedDevice;
					return Observable.Return<Unit>(new Unit());
				})
				.SelectMany(unit => PairWithDevice(evviToDevice))
				.SelectMany(unit => StoreEvviToDeviceIfNotStored(theStoredDevice, patientId, evviToDevice))
				.SelectMany(unit => StoreUserDevice(userDevice))
				.SelectMany(unit => GetPairedDevices())
				.Do(pairedDevices => StorePairedDevicesLocally(pairedDevices))
				.SelectMany(pairedDevices => Observable.Return<Unit>(new Unit()))
				.Catch<Unit, Exception>(exception => OnErrorInPairingWithDevice(exception, userDevice));
		}

		private IObservable<List<PairedDevice>> GetPairedDevices() {
			return apiClient.GetDevices(patientService.CurrentPatient.PatientId);
		}

		private void StorePairedDevicesLocally(List<PairedDevice> pairedDevices) {
			pairedDeviceLocalStore.StorePairedDevices(pairedDevices);	
		}

		private void SetDeviceName(EvviToDevice evviToDevice) {
			// For example, a first name of "Christopher" gives "Pelralor Christop".
			evviToDevice.Name = string.Format("{0} {1}", DeviceNameBasePrefix, GetFirstName());
		}

		private string GetFirstName() {
			if (patientService.CurrentPatient.FirstName.Length > PatientFirstNameMaxLength) {
				return patientService.CurrentPatient.FirstName.Substring(0, PatientFirstNameMaxLength);
			}
			return patientService.CurrentPatient.FirstName;
		}

		private IObservable<EvviToDevice> GetStoredDevice(int patientId, string deviceId) {
			return apiClient.GetDevice(deviceId)
							.SelectMany(storedDevice => {
								if (IsDevicePairedWithAnotherPatient(patientId, storedDevice)) {
									return Observable.Throw<EvviToDevice>(
										new EvviToDevicePairedWithAnotherPatientException());
								}
								return Observable.Return(storedDevice);
							});
		}

		private IObservable<Unit> StoreEvviToDeviceIfNotStored(EvviToDevice storedDevice, int patientId, EvviToDevice device) {
			if (storedDevice != null)
				return Observable.Return<Unit>(new Unit());
			return AddDevice(patientId, device);
		}

		private IObservable<Unit> StoreUserDevice(UserDevice userDevice) {
			return apiClient.AddDevice(userDevice);
		}

		private bool IsDevicePairedWithAnotherPatient(int patientId, EvviToDevice storedDevice) {
			// A device with no server record counts as not paired with anyone.
			return storedDevice != null && storedDevice.PatientId != patientId;
		}

		private IObservable<Unit> PairWithDevice(EvviToDevice device) {
			return bluetoothService.PairWithDevice(device)
									.ObserveOn(schedulers.UIThread);
		}

		private IObservable<Unit> AddDevice(int patientId, EvviToDevice device) {
			// Assigns the device to this patient by changing the passed object before sending it.
			device.PatientId = patientId;
			return apiClient.AddDevice(device);
		}

		private IObservable<Unit> OnErrorInPairingWithDevice(Exception ex, UserDevice userDevice) {
			// DeleteDevice is called without subscribing to its result, then the original
			// exception is rethrown unchanged.
			apiClient.DeleteDevice(userDevice);
			return Observable.Throw<Unit>(ex);
		}
	}
}
