/*
 * Looks up the last event already synced for a device. When online it asks the API; otherwise it
 * emits a single null value, which the event retriever treats as nothing synced so far.
 */
using System;
using System.Reactive.Linq;

namespace EvviTo.Shared
{
    public class LastSyncedEventRetriever : ILastSyncedEventRetriever
    {
        private readonly IEvviToApiClient apiClient;
        private readonly IInternetConnectionStatusMonitor internetMonitor;

        public LastSyncedEventRetriever (IEvviToApiClient apiClient, IInternetConnectionStatusMonitor internetMonitor)
        {
            this.internetMonitor = internetMonitor;
            this.apiClient = apiClient;
        }

        public IObservable<InhalerEvent> GetLastSyncedEvent(string evvitoId)
        {
            if (internetMonitor.InternetConnectionStatus == InternetConnectionStatus.Connected)
            {
                return this.apiClient.GetLastSyncedInhalerEvent(evvitoId);
            }
            
            // Null makes the caller count new events from event number zero.
            return Observable.Return<InhalerEvent>(null);
        }
    }
}
