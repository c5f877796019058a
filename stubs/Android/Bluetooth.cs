// Stand-in for Mono.Android's Android.Bluetooth: the phone's adapter and Bluetooth LE, talking to the simulated
// inhalers. Every callback comes on one binder thread, in order, after the call that caused it has returned.
using System;
using System.Collections.Generic;
using System.Linq;
using AndroidStandIn;
using Android.Content;
using Java.Util;

namespace Android.Bluetooth
{
	public enum State { Off = 10, TurningOn = 11, On = 12, TurningOff = 13 }

	public enum GattStatus { Success = 0, Failure = 257 }

	public enum ProfileState { Disconnected = 0, Connecting = 1, Connected = 2, Disconnecting = 3 }

	public sealed class BluetoothManager : Java.Lang.Object
	{
		internal BluetoothManager(BluetoothAdapter adapter)
		{
			Adapter = adapter;
		}

		/// <summary>The phone's adapter; null on a phone without Bluetooth LE.</summary>
		public BluetoothAdapter Adapter { get; }
	}

	public sealed class BluetoothAdapter : Java.Lang.Object
	{
		public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
		public const string ExtraState = "android.bluetooth.adapter.extra.STATE";

		readonly HashSet<ILeScanCallback> scanning = new HashSet<ILeScanCallback>();

		internal BluetoothAdapter()
		{
		}

		public bool IsEnabled
		{
			get { return Phone.Bluetooth == "on"; }
		}

		public string Address
		{
			get { return Phone.BluetoothAddress; }
		}

		/// <summary>Starts turning Bluetooth on; the state broadcast says when it is.</summary>
		public bool Enable()
		{
			Android.OS.Looper.MainLooper.Post(() => Phone.SetBluetooth(true));
			return true;
		}

		public BluetoothDevice GetRemoteDevice(string address)
		{
			// No address check here; Android's GetRemoteDevice throws for an address that is not a
			// valid Bluetooth hardware address.
			return new BluetoothDevice(address);
		}

		public bool StartLeScan(ILeScanCallback callback)
		{
			if (!IsEnabled)
			{
				return false;
			}
			lock (scanning)
			{
				scanning.Add(callback);
			}
			foreach (var inhaler in Phone.Inhalers)
			{
				Binder.Post(() =>
				{
					lock (scanning)
					{
						if (!scanning.Contains(callback))
						{
							return;
						}
					}
					// The signal strength is always -60 and the scan record is empty, where
					// Android reports the measured strength and the advertised bytes.
					callback.OnLeScan(new BluetoothDevice(inhaler.Address), -60, new byte[0]);
				});
			}
			return true;
		}

		public void StopLeScan(ILeScanCallback callback)
		{
			lock (scanning)
			{
				scanning.Remove(callback);
			}
		}

		public interface ILeScanCallback
		{
			void OnLeScan(BluetoothDevice device, int rssi, byte[] scanRecord);
		}
	}

	public sealed class BluetoothDevice : Java.Lang.Object
	{
		internal BluetoothDevice(string address)
		{
			Address = address;
		}

		public string Address { get; }

		/// <summary>The name the inhaler advertises now, or null when it is not in range.</summary>
		public string Name
		{
			get { return Phone.Inhaler(Address)?.Name; }
		}

		public BluetoothGatt ConnectGatt(Context context, bool autoConnect, BluetoothGattCallback callback)
		{
			// The context and autoConnect are ignored, so an inhaler not in range fails at once;
			// on Android, autoConnect true waits for the device to appear.
			var gatt = new BluetoothGatt(Phone.Inhaler(Address), callback);
			Binder.Post(gatt.OnConnecting);
			return gatt;
		}
	}

	public class BluetoothGattCallback : Java.Lang.Object
	{
		public virtual void OnConnectionStateChange(BluetoothGatt gatt, GattStatus status, ProfileState newState)
		{
		}

		public virtual void OnServicesDiscovered(BluetoothGatt gatt, GattStatus status)
		{
		}

		public virtual void OnCharacteristicWrite(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic, GattStatus status)
		{
		}

		public virtual void OnCharacteristicChanged(BluetoothGatt gatt, BluetoothGattCharacteristic characteristic)
		{
		}
	}

	public sealed class BluetoothGatt : Java.Lang.Object
	{
		const int PacketSize = 20;
		static readonly UUID Uart = UUID.FromString("0003CDD0-0000-1000-8000-00805f9b0131");
		static readonly UUID Tx = UUID.FromString("0003CDD1-0000-1000-8000-00805f9b0131");
		static readonly UUID Rx = UUID.FromString("0003CDD2-0000-1000-8000-00805f9b0131");
		static readonly UUID ClientConfiguration = UUID.FromString("00002902-0000-1000-8000-00805F9B34FB");

		readonly Inhaler inhaler;
		readonly BluetoothGattCallback callback;
		readonly BluetoothGattCharacteristic tx;
		readonly BluetoothGattCharacteristic rx;
		readonly List<byte[]> waitingReplies = new List<byte[]>();
		bool notifying;
		bool notificationsOn;

		internal BluetoothGatt(Inhaler inhaler, BluetoothGattCallback callback)
		{
			this.inhaler = inhaler;
			this.callback = callback;
			tx = new BluetoothGattCharacteristic(Tx, new BluetoothGattDescriptor(ClientConfiguration));
			rx = new BluetoothGattCharacteristic(Rx, null);
			Services = new List<BluetoothGattService> { new BluetoothGattService(Uart, tx, rx) };
		}

		public IList<BluetoothGattService> Services { get; private set; }

		internal void OnConnecting()
		{
			if (inhaler == null)
			{
				callback.OnConnectionStateChange(this, (GattStatus)133, ProfileState.Disconnected);
				return;
			}
			callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Connected);
		}

		public bool DiscoverServices()
		{
			// Always succeeds, and Services already holds the UART service from construction; on
			// Android, Services stays empty until discovery completes.
			Binder.Post(() => callback.OnServicesDiscovered(this, GattStatus.Success));
			return true;
		}

		public bool WriteCharacteristic(BluetoothGattCharacteristic characteristic)
		{
			// Every write is accepted, even while an earlier one awaits its callback; Android
			// allows one outstanding GATT operation and returns false for another.
			var command = characteristic.GetValue();
			Binder.Post(() =>
			{
				callback.OnCharacteristicWrite(this, characteristic, GattStatus.Success);
				var reply = characteristic == rx ? inhaler.Answer(command) : null;
				if (reply != null)
				{
					lock (waitingReplies)
					{
						waitingReplies.Add(reply);
					}
					SendRepliesWhenNotifying();
				}
			});
			return true;
		}

		public bool SetCharacteristicNotification(BluetoothGattCharacteristic characteristic, bool enable)
		{
			notifying = characteristic == tx && enable;
			return true;
		}

		public bool WriteDescriptor(BluetoothGattDescriptor descriptor)
		{
			var value = descriptor.GetValue();
			Binder.Post(() =>
			{
				notificationsOn = notifying && value != null && value.SequenceEqual(BluetoothGattDescriptor.EnableNotificationValue);
				SendRepliesWhenNotifying();
			});
			return true;
		}

		/// <summary>Sends each waiting reply as notifications on TX, in packets of at most 20 bytes.</summary>
		void SendRepliesWhenNotifying()
		{
			if (!notificationsOn)
			{
				return;
			}
			List<byte[]> replies;
			lock (waitingReplies)
			{
				replies = waitingReplies.ToList();
				waitingReplies.Clear();
			}
			foreach (var reply in replies)
			{
				for (var start = 0; start < reply.Length; start += PacketSize)
				{
					var packet = reply.Skip(start).Take(PacketSize).ToArray();
					Binder.Post(() =>
					{
						tx.SetValue(packet);
						callback.OnCharacteristicChanged(this, tx);
					});
				}
			}
		}

		public void Disconnect()
		{
			Binder.Post(() => callback.OnConnectionStateChange(this, GattStatus.Success, ProfileState.Disconnected));
		}

		/// <summary>
		/// Empty here, so callbacks already posted still arrive; on Android, a closed client gets
		/// no further callbacks.
		/// </summary>
		public void Close()
		{
		}
	}

	public sealed class BluetoothGattService : Java.Lang.Object
	{
		readonly BluetoothGattCharacteristic[] characteristics;

		internal BluetoothGattService(UUID uuid, params BluetoothGattCharacteristic[] characteristics)
		{
			Uuid = uuid;
			this.characteristics = characteristics;
		}

		public UUID Uuid { get; }

		public BluetoothGattCharacteristic GetCharacteristic(UUID uuid)
		{
			return characteristics.FirstOrDefault(characteristic => characteristic.Uuid.CompareTo(uuid) == 0);
		}
	}

	public sealed class BluetoothGattCharacteristic : Java.Lang.Object
	{
		readonly BluetoothGattDescriptor descriptor;
		byte[] value;

		internal BluetoothGattCharacteristic(UUID uuid, BluetoothGattDescriptor descriptor)
		{
			Uuid = uuid;
			this.descriptor = descriptor;
		}

		public UUID Uuid { get; }

		public bool SetValue(byte[] value)
		{
			this.value = value.ToArray();
			return true;
		}

		public byte[] GetValue()
		{
			return value;
		}

		public BluetoothGattDescriptor GetDescriptor(UUID uuid)
		{
			return descriptor != null && descriptor.Uuid.CompareTo(uuid) == 0 ? descriptor : null;
		}
	}

	public sealed class BluetoothGattDescriptor : Java.Lang.Object
	{
		public static readonly IList<byte> EnableNotificationValue = new byte[] { 0x01, 0x00 };

		byte[] value;

		internal BluetoothGattDescriptor(UUID uuid)
		{
			Uuid = uuid;
		}

		public UUID Uuid { get; }

		public bool SetValue(byte[] value)
		{
			this.value = value.ToArray();
			return true;
		}

		public byte[] GetValue()
		{
			return value;
		}
	}
}
