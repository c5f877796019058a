/*
 * Provides view models with a change-notifying IsCallingServer flag, a Schedulers instance created
 * per view model and replaceable through its setter, and a disposal flag for subclasses.
 */
using System;

namespace EvviTo.Shared
{
    public abstract class ViewModelBase : PropertyChangedNotifier, IDisposable
    {
        private bool isCallingServer;
        protected bool isDisposed;

        public ViewModelBase()
        {
            Schedulers = new Schedulers();
        }

        public bool IsCallingServer
        {
            get
            {
                return isCallingServer;
            }
            set
            {
                isCallingServer = value;
                RaisePropertyChanged("IsCallingServer");
            }
        }

        public ISchedulers Schedulers { get; set; }
		
		public void Dispose()
		{
    		Dispose(true);
    		GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only sets the flag. Subclasses override this to release their own resources and can
		/// check isDisposed to avoid doing so twice.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
            if (!isDisposed)
            {
                isDisposed = true;
            }
		}
	}
}
