// Stand-in for Mono.Android's Android.OS: the main looper (one thread that runs everything posted to it),
// handlers, bundles and the phone's Build values.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
	public sealed class Looper
	{
		readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		readonly Thread thread;
		int pending;

		Looper()
		{
			thread = new Thread(Loop) { IsBackground = true, Name = "main" };
			thread.Start();
		}

		public static Looper MainLooper { get; } = new Looper();

		/// <summary>What ended in an exception on this looper (on a phone, the app would have crashed).</summary>
		public List<Exception> Crashes { get; } = new List<Exception>();

		public bool IsIdle
		{
			get { return Volatile.Read(ref pending) == 0; }
		}

		public bool IsCurrentThread
		{
			get { return Thread.CurrentThread == thread; }
		}

		public void Post(Action action)
		{
			Interlocked.Increment(ref pending);
			queue.Add(action);
		}

		/// <summary>Runs the action on this looper and waits for it.</summary>
		public void Run(Action action)
		{
			if (IsCurrentThread)
			{
				action();
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				Post(() =>
				{
					try
					{
						action();
					}
					finally
					{
						done.Set();
					}
				});
				done.Wait();
			}
		}

		void Loop()
		{
			foreach (var action in queue.GetConsumingEnumerable())
			{
				try
				{
					action();
				}
				catch (Exception exception)
				{
					lock (Crashes)
					{
						Crashes.Add(exception);
					}
					Console.Error.WriteLine("Exception on the main looper: " + exception);
				}
				finally
				{
					Interlocked.Decrement(ref pending);
				}
			}
		}
	}

	public class Handler : Java.Lang.Object
	{
		readonly Looper looper;

		public Handler(Looper looper)
		{
			this.looper = looper;
		}

		public bool Post(Action action)
		{
			looper.Post(action);
			return true;
		}
	}

	public sealed class Bundle : Java.Lang.Object
	{
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();

		public void PutInt(string key, int value)
		{
			ints[key] = value;
		}

		public int GetInt(string key)
		{
			int value;
			return ints.TryGetValue(key, out value) ? value : 0;
		}
	}

	public static class Build
	{
		public static string Manufacturer { get; internal set; }

		public static string Model { get; internal set; }
	}
}
