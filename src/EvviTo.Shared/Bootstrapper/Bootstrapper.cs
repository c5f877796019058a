/*
 * Builds one Autofac container for the whole process and hands out services from it through the
 * static Resolve method. The constructor registers the shared services, most of them as single
 * instances, and then lets a platform subclass add its own registrations before the container is
 * built. Because the container lives in a static field, each new Bootstrapper replaces the
 * container that every Resolve caller sees.
 */
using System.Reactive.Concurrency;
using Akavache;
using Autofac;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
  public abstract class Bootstrapper
  {
    /// <summary>
    /// Assigned only when RegisterDependencies finishes, so calling Resolve before any subclass has
    /// been constructed finds it null.
    /// </summary>
    private static IContainer container;

		/// <summary>
		/// RegisterDependencies calls the abstract platform hook from here, so the subclass
		/// override runs before the subclass constructor body and sees none of that constructor's
		/// field assignments.
		/// </summary>
		public Bootstrapper ()
		{
			RegisterDependencies ();
		}

    public static T Resolve<T>()
    {
      return container.Resolve<T>();
    }

    protected void RegisterDependencies()
    {
      var builder = new ContainerBuilder();

			RegisterHttpClientComponents (builder);
      // SingleInstance gives one shared object per container for each registration marked this
      // way.
      builder.RegisterType<Schedulers>().As<ISchedulers>().SingleInstance();

			builder.RegisterType<AuthenticationService>().As<IAuthenticationService>().SingleInstance();
      builder.RegisterType<UrlFactory>().As<IUrlFactory>().SingleInstance();
			RegisterDatastore (builder);
      builder.RegisterType<MenuFactory>().As<IMenuFactory>().SingleInstance();
			builder.RegisterType<PatientService>().As<IPatientService>().SingleInstance();
			builder.RegisterType<PairedDeviceLocalStore>().As<IPairedDeviceLocalStore>().SingleInstance();

			builder.RegisterType<DeviceSyncDeviceRetriever>().As<IDeviceSyncDeviceRetriever>().SingleInstance();
			builder.RegisterType<BluetoothResponseValidator>().As<IBluetoothResponseValidator>().SingleInstance();
			builder.RegisterType<LastSyncedEventRetriever> ().As<ILastSyncedEventRetriever>().SingleInstance();

			builder.RegisterType<DeviceEventStorer>().As<IDeviceEventStorer>().SingleInstance();

			builder.RegisterType<DeviceResponseParser>().As<IDeviceResponseParser>().SingleInstance();
			builder.RegisterType<LatestEventDeviceCommunicationProcessor>().SingleInstance();
			builder.RegisterType<DeviceEventHistoryCommunicationProcessor>().SingleInstance();

			builder.RegisterType<PairedDeviceService>().As<ICurrentPairedDevice>().SingleInstance();

			builder.RegisterType<Crc8ChecksumCalculator>().As<IChecksumCalculator>().SingleInstance();
			// This registration has no SingleInstance, so each resolve creates a new converter.
			builder.RegisterType<DateTimeToByteArrayConverter>().As<IDateTimeToByteArrayConverter>();

			builder.RegisterType<BluetoothDeviceMessageFactory>().As<IBluetoothDeviceMessageFactory>().SingleInstance();

			// One InternetConnectionMonitor object backs both interfaces, so reading the status
			// and subscribing to notifications go through the same instance.
			builder.RegisterType<InternetConnectionMonitor>().As<IInternetConnectionStatusMonitor>().As<IInternetConnectionStatusNotifier>().SingleInstance();

      // Platform registrations are added last, so a platform registration for an interface already
      // registered here becomes the default that Autofac resolves.
      RegisterPlatformSpecificDependencies(builder);
      container = builder.Build();
    }

    /// <summary>
    /// Registers the Datastore to Akavache
    /// You must call BlobCache.ApplicationName = "MyApplication" as well
    /// </summary>
    private void RegisterDatastore(ContainerBuilder builder)
    {
      // The application name is set during registration, before any datastore can be resolved from
      // the container.
      BlobCache.ApplicationName = "PELRALOR";
	  builder.RegisterType<AkavacheDatastore>().As<IDatastore>().SingleInstance();
    }

		private void RegisterHttpClientComponents(ContainerBuilder builder)
		{
			builder.RegisterType<PassThroughHttpClient>().As<IHttpClient>().SingleInstance();
			builder.RegisterType<HttpRequestFactory>().As<IHttpRequestFactory> ().SingleInstance ();
			builder.RegisterType<HttpResponseProcessor> ().As<IHttpResponseProcessor> ().SingleInstance ();
			builder.RegisterType<EvviToApiClient>().As<IEvviToApiClient> ().SingleInstance ();
		}

		private void RegisterRxScheduleProvider(ContainerBuilder builder)
		{
			var schedulerProvider = new RxSchedulerProvider (new NewThreadScheduler ());
			builder.RegisterInstance (schedulerProvider).As<IRxSchedulerProvider> ();
		}

    protected abstract void RegisterPlatformSpecificDependencies(ContainerBuilder builder);
  }
}
