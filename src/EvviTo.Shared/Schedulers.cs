/*
 * Exposes ReactiveUI's main-thread scheduler as the UI thread for observable work.
 */
using System.Reactive.Concurrency;
using ReactiveUI;

namespace EvviTo.Shared
{
    public class Schedulers : ISchedulers
    {
        public IScheduler UIThread => RxApp.MainThreadScheduler;
    }
}
