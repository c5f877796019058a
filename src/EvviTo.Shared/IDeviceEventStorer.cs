/*
 * Stores a batch of inhaler events and reports where they went.
 */
using System.Collections.Generic;
using System.Reactive.Linq;
using System;

namespace EvviTo.Shared {
	public interface IDeviceEventStorer {
		IObservable<StorageLocation> StoreEvents(List<InhalerEvent> events);
	}
}
