// Stand-in for the Android system's part: launches the app as Android does from its manifest (the [Application]
// class, then the [Activity(MainLauncher = true)]), shows the screen as text and does the host's commands.
using System;
using System.Collections.Generic;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using AndroidStandIn;
using ReactiveUI;

namespace AndroidHost
{
	public sealed class Host
	{
		static readonly TimeSpan Settle = TimeSpan.FromMilliseconds(100);

		Host(Activity activity)
		{
			Activity = activity;
		}

		public Activity Activity { get; }

		/// <summary>Sets the phone up from its file and starts the app.</summary>
		public static Host Start(string phoneFile)
		{
			Phone.Load(phoneFile);
			lock (Looper.MainLooper.Crashes)
			{
				Looper.MainLooper.Crashes.Clear();
			}
			Splat.ModeDetector.OverrideModeDetector(new AppMode());
			RxApp.MainThreadScheduler = new LooperScheduler();
			var app = Assembly.Load("EvviTo.Android");
			var applicationType = app.GetTypes().Single(type => type.GetCustomAttribute<ApplicationAttribute>() != null);
			var activityType = app.GetTypes().Single(type => type.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
			Activity activity = null;
			Looper.MainLooper.Run(() =>
			{
				var application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
				application.OnCreate();
				activity = (Activity)Activator.CreateInstance(activityType);
				activity.Launch(application);
			});
			var host = new Host(activity);
			host.WaitUntilIdle();
			return host;
		}

		/// <summary>Does one command and returns what it printed, then the screen.</summary>
		public string Run(string command)
		{
			var words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var said = Activity.IsFinishing && !new[] { "screen", "inhalers", "wait", "waitfor" }.Contains(words[0])
				? "the app has finished: start it again"
				: Do(words[0], words.Skip(1).ToArray());
			WaitUntilIdle();
			return (said == null ? "" : said + Environment.NewLine) + Screen();
		}

		string Do(string verb, string[] arguments)
		{
			switch (verb)
			{
				case "screen":
					return null;
				case "tap":
					return Tap(arguments[0], arguments.Length > 1 ? int.Parse(arguments[1]) : 0);
				case "type":
					var field = Visible().Where(view => IdName(view) == arguments[0]).OfType<TextView>().FirstOrDefault();
					if (field == null)
					{
						return "no field " + arguments[0] + " on the screen";
					}
					// The whole text is set in one step, where typing on Android would change it a
					// character at a time.
					Looper.MainLooper.Run(() => field.Text = string.Join(" ", arguments.Skip(1)));
					return null;
				case "menu":
					return Menu(arguments.Length > 0 ? int.Parse(arguments[0]) : -1);
				case "back":
					Looper.MainLooper.Run(() =>
					{
						var dialog = TopDialog();
						if (dialog != null)
						{
							dialog.Cancel();
							return;
						}
						Activity.OnBackPressed();
					});
					return null;
				case "ok":
				case "no":
					return Press(verb == "ok");
				case "bluetooth":
					Looper.MainLooper.Run(() => Phone.SetBluetooth(arguments[0] == "on"));
					return null;
				case "network":
					Looper.MainLooper.Run(() => Phone.SetNetwork(arguments[0] == "off" ? "none" : arguments[0]));
					return null;
				case "inhalers":
					return string.Join(Environment.NewLine, Phone.Inhalers.Select(inhaler => inhaler.ToString()));
				case "waitfor":
					return WaitFor(arguments);
				case "wait":
					Thread.Sleep(TimeSpan.FromSeconds(double.Parse(arguments[0])));
					return null;
				default:
					return "unknown command: " + verb;
			}
		}

		string Tap(string id, int index)
		{
			var view = Visible().Where(found => IdName(found) == id).Skip(index).FirstOrDefault();
			if (view == null)
			{
				return "no view " + id + " on the screen";
			}
			string said = null;
			Looper.MainLooper.Run(() =>
			{
				if (!view.Enabled)
				{
					said = id + " is disabled";
					return;
				}
				var target = view;
				while (target != null && !target.HasClickHandler)
				{
					target = target.Parent;
				}
				if (target == null)
				{
					said = "tapping " + id + " does nothing";
					return;
				}
				target.PerformClick();
			});
			return said;
		}

		string Menu(int index)
		{
			var menu = new Android.Views.Menu();
			string said = null;
			Looper.MainLooper.Run(() =>
			{
				// A fresh menu is built for each menu command, and the chosen item goes straight
				// to OnOptionsItemSelected; Android creates the menu once and calls
				// OnPrepareOptionsMenu before showing it.
				Activity.OnCreateOptionsMenu(menu);
				if (index < 0)
				{
					said = string.Join(Environment.NewLine, menu.Items.Select((item, position) => position + " " + item.Title));
				}
				else if (index >= menu.Items.Count)
				{
					said = "the menu has no item " + index;
				}
				else
				{
					Activity.OnOptionsItemSelected(menu.Items[index]);
				}
			});
			return said;
		}

		string Press(bool positive)
		{
			string said = null;
			Looper.MainLooper.Run(() =>
			{
				var dialog = TopDialog();
				if (dialog == null)
				{
					said = "no dialog is open";
					return;
				}
				dialog.Press(positive);
			});
			return said;
		}

		string WaitFor(string[] arguments)
		{
			var seconds = 20.0;
			var words = arguments;
			if (arguments.Length > 1 && double.TryParse(arguments.Last(), out var given))
			{
				seconds = given;
				words = arguments.Take(arguments.Length - 1).ToArray();
			}
			var text = string.Join(" ", words);
			var clock = Stopwatch.StartNew();
			while (clock.Elapsed < TimeSpan.FromSeconds(seconds))
			{
				if (Screen().Contains(text))
				{
					return null;
				}
				Thread.Sleep(50);
			}
			return "waited " + seconds + " s: the screen never showed \"" + text + "\"";
		}

		/// <summary>Waits until neither the main looper nor the binder thread has had work for a moment.</summary>
		public void WaitUntilIdle()
		{
			var quiet = Stopwatch.StartNew();
			var limit = Stopwatch.StartNew();
			while (quiet.Elapsed < Settle && limit.Elapsed < TimeSpan.FromSeconds(10))
			{
				if (!Looper.MainLooper.IsIdle || !AndroidStandIn.Binder.IsIdle)
				{
					quiet.Restart();
				}
				Thread.Sleep(10);
			}
		}

		/// <summary>The screen as text: title, each visible view with an id, recycler rows, an open dialog.</summary>
		public string Screen()
		{
			var screen = new StringBuilder();
			Looper.MainLooper.Run(() =>
			{
				if (Activity.IsFinishing)
				{
					screen.AppendLine("(the app has finished)");
				}
				screen.AppendLine("Title: " + Activity.Title);
				Print(Activity.Window.DecorView, "", screen);
				var dialog = TopDialog();
				if (dialog != null)
				{
					screen.AppendLine("Dialog: " + dialog.Title);
					screen.AppendLine("  " + dialog.Message);
					screen.AppendLine("  [" + dialog.PositiveText + "]" + (dialog.NegativeText == null ? "" : " [" + dialog.NegativeText + "]"));
				}
				lock (Looper.MainLooper.Crashes)
				{
					Looper.MainLooper.Crashes.ForEach(crash => screen.AppendLine("Crash: " + crash.GetType().Name + ": " + crash.Message));
				}
			});
			return screen.ToString().TrimEnd();
		}

		static void Print(View view, string indent, StringBuilder screen)
		{
			if (view.Visibility != ViewStates.Visible)
			{
				return;
			}
			if (view.Id != 0)
			{
				screen.AppendLine(indent + Describe(view));
			}
			if (view is RecyclerView recycler)
			{
				for (var row = 0; row < recycler.ChildCount; row++)
				{
					screen.AppendLine(indent + "  row " + row + ":");
					Print(recycler.GetChildAt(row), indent + "    ", screen);
				}
			}
			else if (view is ViewGroup group)
			{
				for (var child = 0; child < group.ChildCount; child++)
				{
					Print(group.GetChildAt(child), indent, screen);
				}
			}
		}

		static string Describe(View view)
		{
			var line = "[" + IdName(view) + "] " + view.GetType().Name;
			if (view is WebView web)
			{
				line += " " + web.Url;
			}
			if (view is TextView text)
			{
				line += " \"" + text.Text + "\"";
				if (text.Text.Length == 0 && text.Hint != null)
				{
					line += " (hint \"" + text.Hint + "\")";
				}
			}
			if (!view.Enabled)
			{
				line += " (disabled)";
			}
			if (view is RadioButton radio && radio.Checked)
			{
				line += " (checked)";
			}
			return line;
		}

		IEnumerable<View> Visible()
		{
			var views = new List<View>();
			Looper.MainLooper.Run(() => Collect(Activity.Window.DecorView, views));
			return views;
		}

		static void Collect(View view, List<View> views)
		{
			if (view.Visibility != ViewStates.Visible)
			{
				return;
			}
			views.Add(view);
			if (view is ViewGroup group)
			{
				for (var child = 0; child < group.ChildCount; child++)
				{
					Collect(group.GetChildAt(child), views);
				}
			}
		}

		static string IdName(View view)
		{
			return view.Id == 0 ? null : AppResources.NameOf("Id", view.Id);
		}

		static AlertDialog TopDialog()
		{
			lock (Dialog.Showing)
			{
				return Dialog.Showing.OfType<AlertDialog>().LastOrDefault();
			}
		}
	}
}
