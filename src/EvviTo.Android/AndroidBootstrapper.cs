/*
 * Registers the Android Bluetooth, pairing, device and sync services in the shared Autofac
 * container, each as a single instance. The BluetoothManager comes from the static application
 * context that EvviToApplication sets, and both the scanner and the device finder take its
 * adapter.
 */
using Autofac;
using EvviTo.Shared;
using Android.App;
using Android.Util;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using EvviTo.Shared.Services;

namespace EvviTo.Android
{
	public class AndroidBootstrapper : Bootstrapper
    {
		protected override void RegisterPlatformSpecificDependencies(ContainerBuilder builder)
		{
			// The lambda runs on the first resolve, so the application context must already be set
			// by then.
			builder.Register(c => (BluetoothManager)EvviToApplication.MainApplicationContext.GetSystemService(Context.BluetoothService)).SingleInstance();
			builder.Register(c => new AndroidBluetoothLeScanner(c.Resolve<BluetoothManager>().Adapter)).As<IBluetoothLeScanner>().SingleInstance();
			builder.Register(c => new AndroidBluetoothLeDeviceFinder(c.Resolve<BluetoothManager>().Adapter)).SingleInstance();
			builder.RegisterType<AndroidBluetoothGattCallback>().SingleInstance();
			builder.RegisterType<AndroidBluetoothDeviceOperations>().As<IBluetoothDeviceOperations>().SingleInstance();
			builder.RegisterType<BluetoothPairing>().As<IBluetoothPairing>().SingleInstance();
			builder.RegisterType<AndroidBluetoothService>().As<IBluetoothService>().SingleInstance();

			// The device model and manufacturer are read once, when this single instance is first
			// built.
			builder.Register(c => new MobileDeviceService(Build.Model, Build.Manufacturer)).As<IMobileDeviceService>().SingleInstance();
			builder.RegisterType<DevicePairingService>().As<IDevicePairingService>().SingleInstance();
			builder.RegisterType<UserDevicePairingService>().As<IUserDevicePairingService>().SingleInstance();

			builder.RegisterType<DeviceEventRetriever>().As<IDeviceEventRetriever>().SingleInstance();
			// The sync service is built by hand so that its device retriever can be wrapped in a
			// filter over the Bluetooth service. Resolution fails unless the container also has
			// IDeviceSyncDeviceRetriever and IDeviceEventStorer.
			builder.Register(c => new DeviceSyncService(
				new CurrentDeviceFilteredDeviceRetriever(c.Resolve<IBluetoothService>(), c.Resolve<IDeviceSyncDeviceRetriever>()),
				c.Resolve<IDeviceEventRetriever>(),
				c.Resolve<IDeviceEventStorer>())).As<IDeviceSyncService>().SingleInstance();
		}
    }
}
