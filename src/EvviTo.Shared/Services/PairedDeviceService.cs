/*
 * Keeps the current paired device and removes it on the server. RemoveCurrentPairedDevice deletes
 * the device by its UserDeviceId, then fetches the current patient's devices, stores that list
 * locally and emits one Unit. An error in the delete or the fetch ends the sequence before the
 * local store is written.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class PairedDeviceService : ICurrentPairedDevice
    {
        private IEvviToApiClient apiClient;
        private readonly IPairedDeviceLocalStore localStore;
        private readonly IPatientService patientService;

        public PairedDeviceService(IEvviToApiClient apiClient, 
                                   IPairedDeviceLocalStore localStore,
                                   IPatientService patientService)
        {
            this.patientService = patientService;
            this.localStore = localStore;
            this.apiClient = apiClient;
        }

        public PairedDevice CurrentPairedDevice
        {
            get;
            set;
        }

        public IObservable<Unit> RemoveCurrentPairedDevice ()
        {
            // CurrentPairedDevice is read when the method is called, not on subscribe, so it must
            // be set beforehand; it is not cleared after removal.
            UserDevice myDevice = new UserDevice.Builder ("deviceToDelete").Id (CurrentPairedDevice.UserDeviceId).Build ();

            return apiClient.DeleteDevice (myDevice)
                     .SelectMany ((unit) => apiClient.GetDevices (patientService.CurrentPatient.PatientId)).SelectMany ((devices) => OnPairedDevicesRetrieved (devices));
        }

        IObservable<Unit> OnPairedDevicesRetrieved (List<PairedDevice> devices)
        {
            localStore.StorePairedDevices (devices);
            return Observable.Return (Unit.Default);
        }
    }
}
