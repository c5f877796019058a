/*
 * Wraps another paired-device retriever and narrows each list it emits to the devices whose MAC
 * address equals the Bluetooth service's current one. A list with no match becomes a
 * NoMatchingPairedDevicesException error, which the sync service reports as no paired devices
 * found.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;

using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class CurrentDeviceFilteredDeviceRetriever : IDeviceSyncDeviceRetriever
    {
        private IBluetoothService bluetoothService;
	    private IDeviceSyncDeviceRetriever deviceRetriever;

        public CurrentDeviceFilteredDeviceRetriever(IBluetoothService bluetoothService, IDeviceSyncDeviceRetriever deviceRetriever)
        {
            this.bluetoothService = bluetoothService;
		    this.deviceRetriever = deviceRetriever;
        }

        public IObservable<List<PairedDevice>> GetDevices()
        {
		    return deviceRetriever.GetDevices()
		                          .SelectMany(devices => OnDevicesFound(devices));
        }

		private IObservable<List<PairedDevice>> OnDevicesFound(List<PairedDevice> devices)
		{
		    // CurrentDeviceMacAddress is read when each list arrives, and more than one entry can
		    // match.
		    var match = devices.FindAll(pairedDevice => pairedDevice.MacAddress == bluetoothService.CurrentDeviceMacAddress);

		    if (match.Count == 0)
		    {
		        return Observable.Throw<List<PairedDevice>>(new NoMatchingPairedDevicesException());
		    }

		    return Observable.Return(match);
		}
    }
}
