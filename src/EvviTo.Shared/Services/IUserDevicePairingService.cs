/*
 * Pairs with a device, says whether pairing is under way and exposes the latest pairing.
 */
namespace EvviTo.Shared.Services {
	using System;
	using System.Reactive;

	public interface IUserDevicePairingService {
		bool IsPairing { get; }
		IObservable<Unit> MostRecentPairingObservable { get; }
		IObservable<Unit> PairWithEvviToDevice(EvviToDevice evviToDevice);
	}
}
