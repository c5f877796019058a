/*
 * Contract for running a device sync that reports its status observably.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using Splat;

namespace EvviTo.Shared {
	public interface IDeviceSyncService {
		IObservable<SyncStatus> Sync ();
	}
}
