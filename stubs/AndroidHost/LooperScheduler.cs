// Stand-in for ReactiveUI's Android main thread scheduler: it posts the work to the main looper.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Threading;
using Android.OS;

namespace AndroidHost
{
	public sealed class LooperScheduler : LocalScheduler
	{
		public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
		{
			var cancelled = new BooleanDisposable();
			var work = new SingleAssignmentDisposable();
			Action run = () =>
			{
				if (!cancelled.IsDisposed)
				{
					work.Disposable = action(this, state);
				}
			};
			if (dueTime <= TimeSpan.Zero)
			{
				Looper.MainLooper.Post(run);
				return new CompositeDisposable(cancelled, work);
			}
			var timer = new Timer(_ => Looper.MainLooper.Post(run), null, dueTime, Timeout.InfiniteTimeSpan);
			return new CompositeDisposable(cancelled, work, timer);
		}
	}

	/// <summary>The app runs as an app, even when a test starts it: ReactiveUI uses the schedulers it is given.</summary>
	public sealed class AppMode : Splat.IModeDetector
	{
		public bool? InUnitTestRunner()
		{
			return false;
		}
	}
}
