// Stand-in for Mono.Android's Android.Content: contexts, intents and broadcasts (delivered on the main looper),
// and the app's resources read from the Resources folder beside the app's assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		public const string BluetoothService = "bluetooth";
		public const string ConnectivityService = "connectivity";

		static readonly List<KeyValuePair<BroadcastReceiver, IntentFilter>> receivers = new List<KeyValuePair<BroadcastReceiver, IntentFilter>>();

		public Resources Resources
		{
			get { return Resources.App; }
		}

		public Java.Lang.Object GetSystemService(string name)
		{
			return AndroidStandIn.Phone.GetSystemService(name);
		}

		public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
		{
			lock (receivers)
			{
				receivers.Add(new KeyValuePair<BroadcastReceiver, IntentFilter>(receiver, filter));
			}
			var sticky = AndroidStandIn.Phone.StickyIntent(filter.Action);
			if (sticky != null)
			{
				Looper.MainLooper.Post(() => receiver.OnReceive(this, sticky));
			}
			return sticky;
		}

		public void UnregisterReceiver(BroadcastReceiver receiver)
		{
			lock (receivers)
			{
				// Removing a receiver that was never registered does nothing here; Android throws
				// IllegalArgumentException.
				receivers.RemoveAll(pair => pair.Key == receiver);
			}
		}

		internal static void SendBroadcast(Context context, Intent intent)
		{
			List<BroadcastReceiver> matching;
			lock (receivers)
			{
				matching = receivers.Where(pair => pair.Value.Action == intent.Action).Select(pair => pair.Key).ToList();
			}
			foreach (var receiver in matching)
			{
				Looper.MainLooper.Post(() => receiver.OnReceive(context, intent));
			}
		}

		internal static void ForgetReceivers()
		{
			lock (receivers)
			{
				receivers.Clear();
			}
		}
	}

	public abstract class BroadcastReceiver : Java.Lang.Object
	{
		public abstract void OnReceive(Context context, Intent intent);
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
	}

	public class Intent : Java.Lang.Object
	{
		/// <summary>
		/// Only int extras are held here, whereas Android's Intent holds extras of many types.
		/// </summary>
		readonly Dictionary<string, int> extras = new Dictionary<string, int>();

		public Intent(string action)
		{
			Action = action;
		}

		public string Action { get; }

		public Intent PutExtra(string name, int value)
		{
			extras[name] = value;
			return this;
		}

		public int GetIntExtra(string name, int defaultValue)
		{
			int value;
			return extras.TryGetValue(name, out value) ? value : defaultValue;
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		public IntentFilter(string action)
		{
			Action = action;
		}

		internal string Action { get; }
	}

	public class DialogClickEventArgs : EventArgs
	{
	}
}

namespace Android.Content.Res
{
	public sealed class Resources : Java.Lang.Object
	{
		internal static readonly Resources App = new Resources();

		public Android.Util.DisplayMetrics DisplayMetrics { get; } = new Android.Util.DisplayMetrics();

		public Android.Graphics.Color GetColor(int id)
		{
			return Android.Graphics.Color.ParseColor(Value("color", AppResources.NameOf("Color", id)));
		}

		public string GetString(int id)
		{
			// An unknown id throws InvalidOperationException here, whereas Android throws
			// Resources.NotFoundException.
			return Value("string", AppResources.NameOf("String", id));
		}

		static string Value(string element, string name)
		{
			var values = Directory.GetFiles(Path.Combine(AppResources.Folder, "values"), "*.xml")
				.SelectMany(file => XDocument.Load(file).Root.Elements(element));
			return values.First(value => (string)value.Attribute("name") == name).Value;
		}
	}

	/// <summary>The app's Resource class (named by its ResourceDesignerAttribute) and its Resources folder.</summary>
	internal static class AppResources
	{
		static Type resourceClass;

		internal static Type ResourceClass
		{
			get
			{
				if (resourceClass == null)
				{
					var attribute = AppDomain.CurrentDomain.GetAssemblies()
						.Select(assembly => assembly.GetCustomAttribute<Android.Runtime.ResourceDesignerAttribute>())
						.First(found => found != null && found.IsApplication);
					resourceClass = AppDomain.CurrentDomain.GetAssemblies()
						.Select(assembly => assembly.GetType(attribute.FullName))
						.First(type => type != null);
				}
				return resourceClass;
			}
		}

		internal static string Folder
		{
			get { return Path.Combine(Path.GetDirectoryName(ResourceClass.Assembly.Location), "Resources"); }
		}

		internal static string NameOf(string kind, int id)
		{
			return Fields(kind).FirstOrDefault(field => (int)field.GetRawConstantValue() == id)?.Name;
		}

		internal static int IdOf(string kind, string name)
		{
			return (int)Fields(kind).First(field => field.Name == name).GetRawConstantValue();
		}

		static IEnumerable<FieldInfo> Fields(string kind)
		{
			return ResourceClass.GetNestedType(kind).GetFields(BindingFlags.Public | BindingFlags.Static);
		}
	}
}
