// Stand-in for Mono.Android's Android.Net: the phone's connectivity.
namespace Android.Net
{
	public enum ConnectivityType { Mobile = 0, Wifi = 1 }

	public class ConnectivityManager : Java.Lang.Object
	{
		public const string ConnectivityAction = "android.net.conn.CONNECTIVITY_CHANGE";

		internal ConnectivityManager()
		{
		}

		/// <summary>The network in use, or null when there is none.</summary>
		public NetworkInfo ActiveNetworkInfo
		{
			get
			{
				var network = AndroidStandIn.Phone.Network;
				return network == "none" ? null : new NetworkInfo(network == "wifi" ? ConnectivityType.Wifi : ConnectivityType.Mobile);
			}
		}
	}

	public class NetworkInfo : Java.Lang.Object
	{
		internal NetworkInfo(ConnectivityType type)
		{
			Type = type;
		}

		public ConnectivityType Type { get; }

		public bool IsConnected
		{
			get { return true; }
		}
	}
}
