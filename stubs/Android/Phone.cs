// Stand-in for the phone around the app: its make, its Bluetooth and network state (changes are broadcast as
// Android does), and the Pelralor inhalers in range, all read from the host's phone file.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Android.Bluetooth;
using Android.Content;
using Android.Net;

namespace AndroidStandIn
{
	public static class Phone
	{
		static readonly BluetoothAdapter adapter = new BluetoothAdapter();

		public static string Bluetooth { get; private set; } = "on";

		public static string BluetoothAddress { get; private set; }

		public static string Network { get; private set; } = "wifi";

		public static List<Inhaler> Inhalers { get; private set; } = new List<Inhaler>();

		/// <summary>Sets the phone up from its file, forgetting what a previous start left.</summary>
		public static void Load(string phoneFile)
		{
			var phone = JsonSerializer.Deserialize<PhoneFile>(File.ReadAllText(phoneFile), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
			Android.OS.Build.Manufacturer = phone.Manufacturer;
			Android.OS.Build.Model = phone.Model;
			Bluetooth = phone.Bluetooth ?? "on";
			BluetoothAddress = phone.BluetoothAddress;
			Network = phone.Network ?? "wifi";
			Inhalers = phone.Inhalers ?? new List<Inhaler>();
			System.Net.Http.HttpClient.DefaultProxy = new PhoneNetwork();
			Context.ForgetReceivers();
			lock (Android.App.Dialog.Showing)
			{
				Android.App.Dialog.Showing.Clear();
			}
		}

		public static void SetBluetooth(bool on)
		{
			if (Bluetooth == "none")
			{
				return;
			}
			Bluetooth = on ? "on" : "off";
			var intent = new Intent(BluetoothAdapter.ActionStateChanged).PutExtra(BluetoothAdapter.ExtraState, (int)(on ? State.On : State.Off));
			Context.SendBroadcast(null, intent);
		}

		/// <summary>wifi, cellular or none.</summary>
		public static void SetNetwork(string network)
		{
			Network = network;
			Context.SendBroadcast(null, new Intent(ConnectivityManager.ConnectivityAction));
		}

		internal static Inhaler Inhaler(string address)
		{
			return Inhalers.FirstOrDefault(inhaler => inhaler.Address == address);
		}

		internal static Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case Context.BluetoothService:
					return new BluetoothManager(Bluetooth == "none" ? null : adapter);
				case Context.ConnectivityService:
					return new ConnectivityManager();
				default:
					return null;
			}
		}

		/// <summary>The connectivity broadcast is sticky: a new receiver gets the current state at once.</summary>
		internal static Intent StickyIntent(string action)
		{
			return action == ConnectivityManager.ConnectivityAction ? new Intent(action) : null;
		}

		class PhoneFile
		{
			public string Manufacturer { get; set; }
			public string Model { get; set; }
			public string Bluetooth { get; set; }
			public string BluetoothAddress { get; set; }
			public string Network { get; set; }
			public List<Inhaler> Inhalers { get; set; }
		}
	}
}
