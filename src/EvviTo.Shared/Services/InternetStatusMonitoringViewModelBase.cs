/*
 * Base view model that tracks internet availability. The constructor snapshots the monitor's
 * status. Initialise raises IsInternetAvailable and the overridable hook once, then subscribes on
 * Schedulers.UIThread. The monitor publishes on every assignment, so pushed values are compared
 * with the cached status and only real changes repeat the notification and hook. Dispose releases
 * the subscription.
 */
using System;
using System.Net.Http;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Akavache;

namespace EvviTo.Shared
{
    public abstract class InternetStatusMonitoringViewModelBase : ViewModelBase
    {
        IDisposable internetMonitorListener;
        private IInternetConnectionStatusMonitor internetConnectionStatusMonitor;
        private InternetConnectionStatus currentConnectionStatus;

        public InternetStatusMonitoringViewModelBase(IInternetConnectionStatusMonitor internetConnectionStatusMonitor)
        {
            this.internetConnectionStatusMonitor = internetConnectionStatusMonitor;
            currentConnectionStatus = internetConnectionStatusMonitor.InternetConnectionStatus;   
        }

        /// <summary>
        /// Reads the monitor live rather than the cached status, so it is current even between
        /// notifications.
        /// </summary>
        public bool IsInternetAvailable
        {
            get
            {
                return internetConnectionStatusMonitor.InternetConnectionStatus == InternetConnectionStatus.Connected;
            }
        }

        public IInternetConnectionStatusMonitor InternetConnectionStatusMonitor
        {
            get { return internetConnectionStatusMonitor; }
        }

        /// <summary>
        /// Empty hook for subclasses, called after each IsInternetAvailable notification.
        /// </summary>
        public virtual void ActionToPerformWhenAfterIsInternetAvailableRaised()
        {

        }

        /// <summary>
        /// Nothing is observed until this is called; the initial notification comes first so
        /// bindings see the starting value before any change arrives.
        /// </summary>
        public virtual void Initialise()
        {
            PerformInternetAvailableHasChangedActions();
            StartListeningToInternetConnectionStatus();
        }


        void StartListeningToInternetConnectionStatus()
        {
            internetMonitorListener = internetConnectionStatusMonitor.InternetConnectionStatusChanged
                .ObserveOn(Schedulers.UIThread)
                .Subscribe((internetConnectionStatus) => {
                    OnInternetConnectionStatusChanged(internetConnectionStatus);
                });
        }

        private void OnInternetConnectionStatusChanged(InternetConnectionStatus internetConnectionStatus)
        {
            // Filters repeats: setting Connected twice in the monitor produces one notification
            // here, not two.
            if (internetConnectionStatus != currentConnectionStatus)
            {
                currentConnectionStatus = internetConnectionStatus;
                PerformInternetAvailableHasChangedActions();
            }
        }

        void PerformInternetAvailableHasChangedActions()
        {
            RaisePropertyChanged("IsInternetAvailable");
            ActionToPerformWhenAfterIsInternetAvailableRaised();
        }

        bool disposed = false;

        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // Null when Initialise never ran, so there is nothing to release.
                    if (internetMonitorListener != null)
                    {
                        internetMonitorListener.Dispose();
                    }
                }

                disposed = true;
                base.Dispose(disposing);
            }
        }
    }
}
