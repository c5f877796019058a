/*
 * Holds the current paired device and removes it through an observable.
 */
using System;
using System.Reactive;

namespace EvviTo.Shared {
	public interface ICurrentPairedDevice {
		PairedDevice CurrentPairedDevice { get; set; }
		IObservable<Unit> RemoveCurrentPairedDevice ();
	}
}
