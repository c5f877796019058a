// Stand-in for the Reachability.Net package: how the phone reaches the internet, from its ConnectivityManager.
using Android.Content;
using Android.Net;

namespace Reachability.Net
{
	public enum NetworkStatus { NotReachable, ReachableByWifi, ReachableByCellular }

	public interface IReachability
	{
		NetworkStatus InternetConnectionStatus();
	}

	public class AndroidReachability : IReachability
	{
		readonly ConnectivityManager connectivityManager;

		public AndroidReachability(Context context)
		{
			connectivityManager = (ConnectivityManager)context.GetSystemService(Context.ConnectivityService);
		}

		public NetworkStatus InternetConnectionStatus()
		{
			var network = connectivityManager.ActiveNetworkInfo;
			if (network == null || !network.IsConnected)
			{
				return NetworkStatus.NotReachable;
			}
			return network.Type == ConnectivityType.Wifi ? NetworkStatus.ReachableByWifi : NetworkStatus.ReachableByCellular;
		}
	}
}
