/*
 * Sends inhaler events to the API and reports StorageLocation.Server for each value the API call
 * emits. Any error becomes an ErrorStoringEventsOnServerException carrying the original as its
 * inner exception.
 */
namespace EvviTo.Shared {
	using System;
	using System.Collections.Generic;
	using System.Reactive;
	using System.Reactive.Linq;

	public class DeviceEventStorer : IDeviceEventStorer {
		private IEvviToApiClient apiClient;

		public DeviceEventStorer(IEvviToApiClient apiClient) {
			this.apiClient = apiClient;
		}

		public IObservable<StorageLocation> StoreEvents(List<InhalerEvent> events) {
			// The API's Unit value is discarded; only the storage location is passed on.
			return apiClient.AddInhalerEvents(events)
							.SelectMany(unit => Observable.Return(StorageLocation.Server))
							.Catch<StorageLocation, Exception>(exception => OnErrorStoringEventsOnServer(exception));
		}

		private IObservable<StorageLocation> OnErrorStoringEventsOnServer(Exception exception) {
			return Observable.Throw<StorageLocation>(new ErrorStoringEventsOnServerException("Error storing events to api", exception));
		}
	}
}
