/*
 * Supplies the list of paired devices to sync. When online, it asks the API for the current
 * patient's devices, first refreshing the patient list if no current patient is set. When offline,
 * it returns the list from the local store. The API result is relayed through a ReplaySubject.
 * That subject either emits the list once and completes, or fails with
 * UnableToRetrievePairedDevicesException. The API subscription is disposed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;

using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class DeviceSyncDeviceRetriever : IDeviceSyncDeviceRetriever, IDisposable
    {
        private readonly IEvviToApiClient apiClient;
        private readonly IInternetConnectionStatusMonitor connectionMonitor;
        private readonly IPatientService patientService;
        private readonly IPairedDeviceLocalStore localStore;

        /// <summary>
        /// ReplaySubject keeps the emitted list, so a subscriber that arrives after the API has
        /// answered still receives it.
        /// </summary>
        private ReplaySubject<List<PairedDevice>> pairedDeviceSubject;
        private IDisposable observableHandle;
	    private bool disposed;

		public DeviceSyncDeviceRetriever(IEvviToApiClient apiClient, IInternetConnectionStatusMonitor connectionMonitor,
                                         IPatientService patientService, IPairedDeviceLocalStore localStore)
		{
		    this.localStore = localStore;
		    this.apiClient = apiClient;
		    this.connectionMonitor = connectionMonitor;
		    this.patientService = patientService;
		}

		public IObservable<List<PairedDevice>> GetDevices()
		{
		    // Connection status is read once per call, so a later change does not switch the
		    // source of that call.
		    if (IsConnectedToInternet())
		    {
		        return GetPairedDevicesFromInternet();
		    }

		    return GetDevicesFromLocalStore();
		}

		private IObservable<List<PairedDevice>> GetPairedDevicesFromInternet()
        {
            if (patientService.IsCurrentPatientAvailable) return GetPairedDevicesFromServer();

            return patientService.RefreshPatients()
                         .Catch<Unit, Exception>(exception => OnErrorRefreshingPatients(exception))
                         .SelectMany(unit => OnRefreshPatientsCompleted());
        }

		private IObservable<Unit> OnErrorRefreshingPatients(Exception exception)
		{
		    return Observable.Throw<Unit>(new NoPatientsFoundException());
		}

		private IObservable<List<PairedDevice>> OnRefreshPatientsCompleted()
		{
		    // The refresh may succeed yet leave no current patient, which also fails with
		    // NoPatientsFoundException.
		    if (!patientService.IsCurrentPatientAvailable)
		        return Observable.Throw<List<PairedDevice>>(new NoPatientsFoundException());

		    return GetPairedDevicesFromServer();
		}

		private bool IsConnectedToInternet()
		{
		    return connectionMonitor.InternetConnectionStatus == InternetConnectionStatus.Connected;
		}

		private IObservable<List<PairedDevice>> GetDevicesFromLocalStore()
		{
		    return Observable.Return(localStore.GetPairedDevices());
		}

		private IObservable<List<PairedDevice>> GetPairedDevicesFromServer()
		{
		    pairedDeviceSubject = new ReplaySubject<List<PairedDevice>>();

		    // The API request is subscribed at once, before the caller subscribes to the returned
		    // subject. The replay buffer holds the result until the caller subscribes.
		    observableHandle = apiClient.GetDevices(patientService.CurrentPatient.PatientId)
		                                .Subscribe(devices => OnDevicesFound(devices),
		                                           error => OnErrorWhenSearchingForDevices(error));

		    return pairedDeviceSubject;
		}

		private void OnErrorWhenSearchingForDevices(Exception error)
		{
		    pairedDeviceSubject.OnError(new UnableToRetrievePairedDevicesException(ExceptionMessages.ApiErrorWhenRetrievingPairedDevices, error));
		    CleanUp();
		}

		private void OnDevicesFound(List<PairedDevice> devices)
		{
		    pairedDeviceSubject.OnNext(devices);
            pairedDeviceSubject.OnCompleted();
			CleanUp ();
		}

		private void CleanUp()
		{
		    // The handle is null until a server request has been made.
		    if (observableHandle != null) observableHandle.Dispose();
		}

	    public void Dispose()
	    {
	        Dispose(true);
	        GC.SuppressFinalize(this);
	    }

	    protected virtual void Dispose(bool disposing)
	    {
	        // Calls after the first one do nothing.
	        if (disposed) return;

	        if (disposing)
	        {
	            CleanUp();
	        }

	        disposed = true;
	    }
    }
}
