/*
 * Splits internet connection status into a write-only notifier side and a monitor side that reads
 * the current status and observes changes.
 */
using System;

namespace EvviTo.Shared
{
    public interface IInternetConnectionStatusNotifier
    {
        InternetConnectionStatus InternetConnectionStatus { set; }
    }

    public interface IInternetConnectionStatusMonitor
    {
        InternetConnectionStatus InternetConnectionStatus { get; }
        IObservable<InternetConnectionStatus> InternetConnectionStatusChanged { get; }
    }

    public enum InternetConnectionStatus { Connected, Disconnected };
}
