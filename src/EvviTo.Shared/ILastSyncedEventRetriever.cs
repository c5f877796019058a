/*
 * Contract that fetches the last synced event for a device id.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace EvviTo.Shared {
	public interface ILastSyncedEventRetriever {
		IObservable<InhalerEvent> GetLastSyncedEvent (string evvitoId);
	}
}
