/*
 * Holds the URL for a path's web view and keeps IsCallingServer true from construction until
 * loading progress reaches 99.
 */
namespace EvviTo.Shared
{
    public class WebViewViewModel : InternetStatusMonitoringViewModelBase
    {
        private int progress;

        public WebViewViewModel(ApplicationPath path, IUrlFactory urlFactory, IInternetConnectionStatusMonitor internetMonitor)
            : base(internetMonitor)
        {
            Url = urlFactory.GetUrl(path);
            IsCallingServer = true;
        }

        public string Url { get; set; }

        public int Progress
        {
            get
            {
                return progress;
            }
            set
            {
                // When offline, the stored value becomes 0 while CheckProgress still gets the
                // incoming value. So setting 100 stores 0 yet still clears IsCallingServer.
                progress = IsInternetAvailable ? value : 0;
                CheckProgress(value);
                RaisePropertyChanged("Progress");
            }
        }

        private void CheckProgress(int progress)
        {
            if (progress >= 99)
            {
                IsCallingServer = false;
            }
        }
    }
}
