/*
 * Contract that returns the inhaler events for a given device id.
 */
using System;
using System.Collections.Generic;

namespace EvviTo.Shared {
	public interface IDeviceEventRetriever {
		IObservable<List<InhalerEvent>> GetEvents(String evviToDeviceId);
	}
}
