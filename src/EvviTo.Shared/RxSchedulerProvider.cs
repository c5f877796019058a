/*
 * Supplies Rx schedulers: CurrentThread, Immediate and ThreadPool always return the library's
 * static schedulers, while NewThread is injected and can be replaced through its setter.
 */
using System.Reactive.Concurrency;

namespace EvviTo.Shared
{
    public sealed class RxSchedulerProvider : IRxSchedulerProvider
    {
        public RxSchedulerProvider(NewThreadScheduler newThreadScheduler)
        {
            NewThread = newThreadScheduler;
        }

        public IScheduler CurrentThread => Scheduler.CurrentThread;

        public IScheduler Immediate => Scheduler.Immediate;

        public IScheduler NewThread { get; set; }

        public IScheduler ThreadPool => Scheduler.ThreadPool;
    }
}
