/*
 * Pairs with a device as one observable chain: connect, send the set-name command, then send the
 * set-date-time command. Each step starts only after the previous one emits, with results moved
 * onto schedulers.UIThread. Finally disconnects whether the chain completes, fails or is
 * unsubscribed.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace EvviTo.Shared
{
    public class BluetoothPairing : IBluetoothPairing
    {
        IBluetoothDeviceOperations deviceOperations;
        IBluetoothDeviceMessageFactory messageFactory;
        private readonly ISchedulers schedulers;

        public BluetoothPairing(IBluetoothDeviceOperations deviceOperations,
            IBluetoothDeviceMessageFactory messageFactory,
            ISchedulers schedulers)
        {
            this.schedulers = schedulers;
            this.deviceOperations = deviceOperations;
            this.messageFactory = messageFactory;
        }

        public IObservable<Unit> PairWithDevice(EvviToDevice device)
        {
            return deviceOperations.Connect(device)
                .ObserveOn(schedulers.UIThread)
                .SelectMany((unit) => deviceOperations.SendCommand(messageFactory.GetSetNameCommandMessage(device)))
                .ObserveOn(schedulers.UIThread)
                .SelectMany((unit) => deviceOperations.SendCommand(messageFactory.GetSetDateTimeCommandMessage()))
                .ObserveOn(schedulers.UIThread)
                .Finally(() =>
                {
                    deviceOperations.Disconnect();
                });
        }
    }
}
