// Stand-in for Android's binder thread: Bluetooth callbacks run on it one at a time, in order, each after a
// short radio delay, so never before the call that caused them has returned (a call made on the main looper
// has returned when the looper has finished what it was running).
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace AndroidStandIn
{
	public static class Binder
	{
		static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
		static int pending;

		static Binder()
		{
			new Thread(Loop) { IsBackground = true, Name = "binder" }.Start();
		}

		public static bool IsIdle
		{
			get { return Volatile.Read(ref pending) == 0; }
		}

		internal static void Post(Action action)
		{
			Interlocked.Increment(ref pending);
			if (Android.OS.Looper.MainLooper.IsCurrentThread)
			{
				Android.OS.Looper.MainLooper.Post(() => queue.Add(action));
				return;
			}
			queue.Add(action);
		}

		static void Loop()
		{
			foreach (var action in queue.GetConsumingEnumerable())
			{
				Thread.Sleep(10);
				try
				{
					action();
				}
				catch (Exception exception)
				{
					var crashes = Android.OS.Looper.MainLooper.Crashes;
					lock (crashes)
					{
						crashes.Add(exception);
					}
					Console.Error.WriteLine("Exception on the binder thread: " + exception);
				}
				finally
				{
					Interlocked.Decrement(ref pending);
				}
			}
		}
	}
}
