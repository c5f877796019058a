/*
 * Local contract for reading and storing the list of paired devices.
 */
using System.Collections.Generic;

namespace EvviTo.Shared {
	public interface IPairedDeviceLocalStore  {
		List<PairedDevice> GetPairedDevices ();
		void StorePairedDevices(List<PairedDevice> pairedDevices);
	}
}
