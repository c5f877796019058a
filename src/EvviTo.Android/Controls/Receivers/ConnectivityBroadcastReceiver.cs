/*
 * Turns each connectivity broadcast into an internet status on the shared notifier. OnReceive asks
 * the reachability service for the current network state and writes Connected or Disconnected to
 * the notifier. Both collaborators come in through the two-argument constructor; the parameterless
 * one sets neither.
 */
using Android.Content;
using Reachability.Net;
using EvviTo.Shared;

namespace EvviTo.Android
{
    [BroadcastReceiver]
    public class ConnectivityBroadcastReceiver : BroadcastReceiver
    {
        Reachability.Net.IReachability networkReachability;
        EvviTo.Shared.IInternetConnectionStatusNotifier statusNotifier;

        public ConnectivityBroadcastReceiver()
        {
        }

        public ConnectivityBroadcastReceiver(IReachability networkReachability, IInternetConnectionStatusNotifier statusNotifier)
        {
            this.statusNotifier = statusNotifier;
            this.networkReachability = networkReachability;
        }

        public override void OnReceive(Context context, Intent intent)
        {
            statusNotifier.InternetConnectionStatus = IsConnected() ? InternetConnectionStatus.Connected : InternetConnectionStatus.Disconnected;
        }

        private bool IsConnected()
        {
            // Only Wi-Fi or cellular reachability counts as connected; every other status maps to
            // Disconnected. The status may be queried twice, once for each comparison.
            return networkReachability.InternetConnectionStatus() == NetworkStatus.ReachableByWifi || networkReachability.InternetConnectionStatus() == NetworkStatus.ReachableByCellular;
        }
    }
}
