/*
 * Listens for Bluetooth adapter state broadcasts and asks the Bluetooth service to raise its
 * enabled-state change when the adapter is fully on or off.
 */
using System;
using Android.Content;
using Android.Bluetooth;
using EvviTo.Shared.Services;

namespace EvviTo.Android
{
	[BroadcastReceiver]
	public class BluetoothBroadcastReceiver : BroadcastReceiver
  {
		IBluetoothService bluetoothService;

		public BluetoothBroadcastReceiver()
		{
		}

		public BluetoothBroadcastReceiver(IBluetoothService bluetoothService)
		{
			this.bluetoothService = bluetoothService;
		}

		public override void OnReceive(Context context, Intent intent)
		{
			if (intent.Action == BluetoothAdapter.ActionStateChanged)
			{
				// A missing extra yields int.MinValue, which matches neither case. Transitional
				// states such as turning on are ignored as well.
				var state = (global::Android.Bluetooth.State)intent.GetIntExtra(BluetoothAdapter.ExtraState, int.MinValue);
				ProcessBluetoothStateChange(state);
			}
		}

		void ProcessBluetoothStateChange(global::Android.Bluetooth.State state)
		{
			switch (state)
			{
				case global::Android.Bluetooth.State.On:
					bluetoothService.RaiseIsBluetoothEnabledPropertyChanged();
					break;

				case global::Android.Bluetooth.State.Off:
					bluetoothService.RaiseIsBluetoothEnabledPropertyChanged();
					break;
			}
		}
	}
}
