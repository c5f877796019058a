/*
 * Contract for pairing with a device, which signals completion through an observable.
 */
using System;
using System.Reactive;

namespace EvviTo.Shared {
	public interface IBluetoothPairing {
		IObservable<Unit> PairWithDevice (EvviToDevice device);
	}
}
