/*
 * Holds the current internet status and publishes it through a Subject on every assignment, even
 * when the value is unchanged. A Subject keeps no history, so subscribers see only later
 * assignments and must read the property for the current status. That status is the enum's zero
 * value until first set.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Akavache;

namespace EvviTo.Shared
{
    public class InternetConnectionMonitor : IInternetConnectionStatusMonitor, IInternetConnectionStatusNotifier
    {
        private InternetConnectionStatus internetConnectionStatus;
        private Subject<InternetConnectionStatus> internetConnectionStatusSubject;

        public InternetConnectionMonitor()
        {
            internetConnectionStatusSubject = new Subject<InternetConnectionStatus>();
        }

        public InternetConnectionStatus InternetConnectionStatus
        {
            get { return internetConnectionStatus; }
            set {
                internetConnectionStatus = value;
                internetConnectionStatusSubject.OnNext(internetConnectionStatus);
            }
        }

        public IObservable<InternetConnectionStatus> InternetConnectionStatusChanged
        {
            get
            {
                return internetConnectionStatusSubject;
            }
        }
    }
}
