/*
 * Contract that returns the paired devices involved in a sync.
 */
using System;
using System.Collections.Generic;

namespace EvviTo.Shared {
	public interface IDeviceSyncDeviceRetriever {
		IObservable<List<PairedDevice>> GetDevices();
	}
}
