/*
 * Backs the device details screen and its remove action. RemoveDeviceCommand asks the user to
 * confirm, and on yes it sets IsCallingServer and calls RemoveCurrentPairedDevice. On
 * Schedulers.UIThread it then either navigates to MyDevices or shows an error whose text depends
 * on the internet status when the error arrives. IsCallingServer is cleared on both outcomes and
 * gates the command while a removal is running.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Akavache;
using ReactiveUI;
using Splat;

namespace EvviTo.Shared
{
    public class DeviceDetailsViewModel : ViewModelBase
    {
        private ICurrentPairedDevice currentPairedDevice;
        private IUserDialogService dialogService;
        private IInternetConnectionStatusMonitor internetMonitor;

        public DeviceDetailsViewModel(IViewModelConfiguration viewModelConfiguration, 
                                      ICurrentPairedDevice currentPairedDevice, 
                                      IUserDialogService dialogService,
                                      IInternetConnectionStatusMonitor internetMonitor)
        {
            this.internetMonitor = internetMonitor;
            this.dialogService = dialogService;
            this.currentPairedDevice = currentPairedDevice;
            // Runs before BuildCommands, so a missing NavigateToView aborts construction with
            // ArgumentNullException before any command exists.
            ConfigureViewModel (viewModelConfiguration);
            BuildCommands ();
            // Copied once at construction; later changes to the service's CurrentPairedDevice are
            // not reflected here.
            CurrentPairedDevice = currentPairedDevice.CurrentPairedDevice;
        }

        void ConfigureViewModel (IViewModelConfiguration viewModelConfiguration)
        {
            if (viewModelConfiguration.NavigateToView == null)
            {
                throw new ArgumentNullException ("NavigateToView");
            }
            NavigateToView = viewModelConfiguration.NavigateToView;
        }


        private void BuildCommands ()
        {
            // The can-execute check reads IsCallingServer, so the command reports itself
            // unavailable while a removal request is outstanding.
            RemoveDeviceCommand = new ActionCommand (OnRemoveDeviceCommandExecuted, (p) => !IsCallingServer);
        }

        private Action<ApplicationPath> NavigateToView { get; set; }

        public PairedDevice CurrentPairedDevice { get; private set; }

        public ActionCommand RemoveDeviceCommand { get; private set; }

        private void OnRemoveDeviceCommandExecuted (object obj)
        {
            dialogService.ShowConfirmationAlert (DialogTitles.RemoveDeviceTitle, ApplicationMessages.ConfirmDeviceRemoval)
            .Subscribe((isConfirmed) => OnDeviceConfirmation(isConfirmed));
        }

        void OnDeviceConfirmation(bool isConfirmed)
        {
            // A declined confirmation leaves state untouched and makes no server call.
            if (isConfirmed)
            {
                IsCallingServer = true;
                currentPairedDevice.RemoveCurrentPairedDevice ()
                                   .ObserveOn (Schedulers.UIThread)
                                   .Subscribe ((unit) => {
                                       OnSuccessfulRemovalOfDevice ();
                                   }, (error) => {
                                       OnErrorInDeviceConfirmation (error);
                                   });
            }
        }

        private void OnSuccessfulRemovalOfDevice ()
        {
            // Navigation happens before the flag is cleared; the flag is reset on both paths so
            // the command becomes usable again.
            NavigateToView (ApplicationPath.MyDevices);
            IsCallingServer = false;
        }

        void OnErrorInDeviceConfirmation (Exception error)
        {
            IsCallingServer = false;
            dialogService.ShowErrorAlert (getErrorMessageWhenErrorInRemovingDevice ());
        }

        string getErrorMessageWhenErrorInRemovingDevice ()
        {
            // Only the Connected status counts as online, so any other status picks the
            // no-internet message.
            if (!isConnectedToInternet ())
            {
                return ApplicationMessages.NoInternetConnectionErrorMessage;
            }
            return ApplicationMessages.ErrorRemovingDevice;
        }

        bool isConnectedToInternet ()
        {
            return internetMonitor.InternetConnectionStatus == InternetConnectionStatus.Connected;
        }
    }
}
