/*
 * Defines the process-wide application object. When Android creates it, it stores itself as a
 * static context, builds the Android bootstrapper, and registers an activity lifecycle handler
 * whose callbacks all have empty bodies.
 */
using System;
using Android.App;
using Android.Runtime;
using EvviTo.Shared;
using EvviTo.Shared.Services;
using Android.Content;

namespace EvviTo.Android
{
	[Application]
	public class EvviToApplication : Application
	{
		AndroidBootstrapper bootstrapper;

		/// <summary>
		/// Android uses this JNI-handle constructor when it creates the managed peer of the
		/// application.
		/// </summary>
		public EvviToApplication(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer)
		{
		}

		/// <summary>
		/// This is null until OnCreate runs. The bootstrapper's BluetoothManager registration reads
		/// it.
		/// </summary>
		public static Context MainApplicationContext { get; private set; }

		public override void OnCreate()
		{
			base.OnCreate();
			// The context is set before the bootstrapper is built so that services resolved
			// through it can reach the context.
			MainApplicationContext = this;
			bootstrapper = new AndroidBootstrapper();
			RegisterActivityLifecycleCallbacks(new EvviToActivityLifecycleHandler(this));
		}
	}

	/// <summary>
	/// Holds the application it was created for. Each lifecycle callback is empty.
	/// </summary>
	public class EvviToActivityLifecycleHandler : Java.Lang.Object, global::Android.App.Application.IActivityLifecycleCallbacks
	{
		EvviToApplication application;

		public EvviToActivityLifecycleHandler(EvviToApplication application)
		{
			this.application = application;
		}

		public void OnActivityCreated(global::Android.App.Activity activity, global::Android.OS.Bundle savedInstanceState)
		{
		}

		public void OnActivityDestroyed(global::Android.App.Activity activity)
		{

		}

		public void OnActivityPaused(global::Android.App.Activity activity)
		{
		}

		public void OnActivityResumed(global::Android.App.Activity activity)
		{
		}

		public void OnActivitySaveInstanceState(global::Android.App.Activity activity, global::Android.OS.Bundle outState)
		{

		}

		public void OnActivityStarted(global::Android.App.Activity activity)
		{

		}

		public void OnActivityStopped(global::Android.App.Activity activity)
		{

		}
	}
}
