/*
 * Scheduler providers that let Rx code choose threads, including a separate UI-thread scheduler.
 */
using System.Reactive.Concurrency;

namespace EvviTo.Shared {
	public interface IRxSchedulerProvider {
		IScheduler CurrentThread { get; }
		IScheduler Immediate { get; }
		IScheduler NewThread { get; }
		IScheduler ThreadPool { get; }
	}

	public interface ISchedulers { 
		IScheduler UIThread { get; }
	}
}
