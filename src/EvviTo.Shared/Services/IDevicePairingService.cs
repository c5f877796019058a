/*
 * Pairs an EvviTo device with a user device through an observable.
 */
namespace EvviTo.Shared.Services {
	using System;
	using System.Reactive;

	public interface IDevicePairingService {
		IObservable<Unit> PairWithEvviToDevice(EvviToDevice evviToDevice, UserDevice userDevice);
	}
}
