// Stand-in for Mono.Android's Android.App: the application, activities, fragments (swapped on the main looper,
// with their lifecycle) and alert dialogs (on top of the screen until a button or back is pressed).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }

		public bool MainLauncher { get; set; }
	}

	public class Application : Context
	{
		internal readonly List<IActivityLifecycleCallbacks> LifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

		public Application(IntPtr javaReference, JniHandleOwnership transfer)
		{
		}

		public virtual void OnCreate()
		{
		}

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
		{
			LifecycleCallbacks.Add(callback);
		}

		public interface IActivityLifecycleCallbacks
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}

	public class Activity : Context
	{
		public Activity()
		{
			Window = new Window(this);
			FragmentManager = new FragmentManager(this);
		}

		public Application Application { get; internal set; }

		public Window Window { get; }

		public FragmentManager FragmentManager { get; }

		public string Title { get; set; }

		public bool IsFinishing { get; private set; }

		protected virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		protected virtual void OnStart()
		{
		}

		protected virtual void OnResume()
		{
		}

		protected virtual void OnDestroy()
		{
		}

		public virtual bool OnCreateOptionsMenu(IMenu menu)
		{
			return false;
		}

		public virtual bool OnOptionsItemSelected(IMenuItem item)
		{
			return false;
		}

		/// <summary>The host builds the options menu each time it is shown, so there is nothing to rebuild.</summary>
		public void InvalidateOptionsMenu()
		{
		}

		public virtual void OnBackPressed()
		{
			Finish();
		}

		/// <summary>As on Android, a finished activity is destroyed once the main looper gets to it.</summary>
		public void Finish()
		{
			if (!IsFinishing)
			{
				// Only OnDestroy is called here, unlike Android, which calls onPause and onStop
				// before onDestroy.
				Looper.MainLooper.Post(OnDestroy);
			}
			IsFinishing = true;
		}

		public void SetContentView(int layoutResID)
		{
			Window.DecorView.RemoveAllViews();
			LayoutInflater.From(this).Inflate(layoutResID, Window.DecorView, true);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return Window.DecorView.FindViewById<T>(id);
		}

		/// <summary>What Android does to start the activity: create, start, resume.</summary>
		internal void Launch(Application application)
		{
			Application = application;
			OnCreate(null);
			application.LifecycleCallbacks.ForEach(callback => callback.OnActivityCreated(this, null));
			OnStart();
			application.LifecycleCallbacks.ForEach(callback => callback.OnActivityStarted(this));
			OnResume();
			application.LifecycleCallbacks.ForEach(callback => callback.OnActivityResumed(this));
		}
	}

	public class Fragment : Java.Lang.Object
	{
		public Activity Activity { get; internal set; }

		public Bundle Arguments { get; set; }

		public Android.Content.Res.Resources Resources
		{
			get { return Activity.Resources; }
		}

		public View View { get; internal set; }

		public virtual void OnCreate(Bundle savedInstanceState)
		{
		}

		public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return null;
		}

		public virtual void OnResume()
		{
		}

		public virtual void OnPause()
		{
		}

		public virtual void OnStop()
		{
		}

		public virtual void OnDestroy()
		{
		}
	}

	public class FragmentManager : Java.Lang.Object
	{
		readonly Activity activity;
		readonly Dictionary<int, Fragment> shown = new Dictionary<int, Fragment>();

		internal FragmentManager(Activity activity)
		{
			this.activity = activity;
		}

		public FragmentTransaction BeginTransaction()
		{
			return new FragmentTransaction(this);
		}

		internal void Replace(int containerViewId, Fragment fragment)
		{
			Fragment old;
			if (shown.TryGetValue(containerViewId, out old))
			{
				old.OnPause();
				old.OnStop();
				old.OnDestroy();
			}
			var container = activity.FindViewById<ViewGroup>(containerViewId);
			container.RemoveAllViews();
			shown[containerViewId] = fragment;
			fragment.Activity = activity;
			fragment.OnCreate(null);
			fragment.View = fragment.OnCreateView(LayoutInflater.From(activity), container, null);
			if (fragment.View != null)
			{
				container.AddView(fragment.View);
			}
			// The new fragment gets only OnCreate, OnCreateView and OnResume here; Android also
			// runs its attach, view-created and start callbacks.
			fragment.OnResume();
		}
	}

	public class FragmentTransaction : Java.Lang.Object
	{
		readonly FragmentManager manager;
		readonly List<Action> operations = new List<Action>();

		internal FragmentTransaction(FragmentManager manager)
		{
			this.manager = manager;
		}

		public FragmentTransaction Replace(int containerViewId, Fragment fragment)
		{
			operations.Add(() => manager.Replace(containerViewId, fragment));
			return this;
		}

		public int Commit()
		{
			Looper.MainLooper.Post(() => operations.ForEach(operation => operation()));
			// Always 0 here, whereas Android returns a negative number for a transaction that was
			// not added to the back stack.
			return 0;
		}
	}

	public class Dialog : Java.Lang.Object
	{
		/// <summary>The dialogs on top of the screen, the newest last.</summary>
		internal static readonly List<Dialog> Showing = new List<Dialog>();

		public void Show()
		{
			lock (Showing)
			{
				Showing.Add(this);
			}
		}

		public event EventHandler CancelEvent;

		public void Dismiss()
		{
			lock (Showing)
			{
				Showing.Remove(this);
			}
		}

		/// <summary>The back button on a dialog: it goes, then the app's cancel handler runs.</summary>
		internal void Cancel()
		{
			Dismiss();
			CancelEvent?.Invoke(this, EventArgs.Empty);
		}
	}

	public class AlertDialog : Dialog
	{
		internal string Title, Message, PositiveText, NegativeText;
		internal EventHandler<DialogClickEventArgs> Positive, Negative;

		/// <summary>Presses a button: the dialog goes, then the app's handler runs.</summary>
		internal void Press(bool positive)
		{
			Dismiss();
			(positive ? Positive : Negative)?.Invoke(this, new DialogClickEventArgs());
		}

		public class Builder : Java.Lang.Object
		{
			readonly Context context;
			readonly AlertDialog dialog = new AlertDialog();

			public Builder(Context context)
			{
				this.context = context;
			}

			public Builder SetTitle(string title)
			{
				dialog.Title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				dialog.Message = message;
				return this;
			}

			public Builder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.PositiveText = context.Resources.GetString(textId);
				dialog.Positive = handler;
				return this;
			}

			public Builder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.NegativeText = context.Resources.GetString(textId);
				dialog.Negative = handler;
				return this;
			}

			public AlertDialog Create()
			{
				// Every call returns the same dialog, whereas Android builds a new AlertDialog on
				// each create.
				return dialog;
			}
		}
	}
}
