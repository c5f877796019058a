/*
 * Holds dialog title strings and the device sync screen's view model. Sync checks the internet
 * connection, marks the model busy and disables Try Again, then either starts the sync stream or
 * asks the user to enable Bluetooth. A Bluetooth listener registered in the constructor starts or
 * stops the sync when Bluetooth changes while IsCallingServer is set; this is how an accepted
 * enable request becomes a running sync. Every ending path goes through StopSync, which clears
 * IsCallingServer and re-enables Try Again. Dispose removes the listener.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{

    public class DialogTitles 
    {
        public const string RemoveDeviceTitle = "Remove Device";
        /// <summary>
        /// Static field rather than const, unlike its neighbours, so it can be reassigned at
        /// runtime.
        /// </summary>
        public static string BeforePairingTitle = "Pairing Device";

        public const string IncompleteUser = "Incomplete User";
        public const string EnableBluetooth = "Enable Bluetooth";
    }

    public class DeviceSyncViewModel : ViewModelBase
    {
        private string syncStatus;
        private readonly IDeviceSyncService syncService;
        private readonly IBluetoothService bluetoothService;
        private readonly IUserDialogService dialogService;
        private bool canTryAgain;
        /// <summary>
        /// Handle for the Bluetooth property subscription, kept so Dispose can unsubscribe it.
        /// </summary>
        private PropertyListener<bool> isBluetoothEnabledListener;

        private readonly IInternetConnectionStatusMonitor internetMonitor;

        public DeviceSyncViewModel(IDeviceSyncService syncService,
            IUserDialogService dialogService,
            IBluetoothService bluetoothService,
            IViewModelConfiguration viewModelConfiguration,
            IInternetConnectionStatusMonitor internetMonitor)
        {
            this.internetMonitor = internetMonitor;
            this.dialogService = dialogService;
            this.bluetoothService = bluetoothService;
            this.syncService = syncService;
            ConfigureViewModel(viewModelConfiguration);
            StartListeningToBluetoothServices();
            BuildCommands();
        }

        void ConfigureViewModel(IViewModelConfiguration viewModelConfiguration)
        {
            if (viewModelConfiguration.NavigateToView == null)
            {
                throw new ArgumentNullException("NavigateToView");
            }
            NavigateToView = viewModelConfiguration.NavigateToView;
        }

        void StartListeningToBluetoothServices()
        {
            isBluetoothEnabledListener = bluetoothService.AddPropertyListener(() => bluetoothService.IsBluetoothEnabled, OnBluetoothEnabledStatusChangedInService);
        }

        private void BuildCommands()
        {
            // canTryAgain starts false, so Try Again is disabled until the first sync attempt ends
            // in StopSync.
            TryAgainCommand = new ActionCommand(OnTryAgainExecuted, (p) => canTryAgain);
        }

        private void OnTryAgainExecuted(object obj)
        {
            Sync();
        }

        private Action<ApplicationPath> NavigateToView { get; set; }

        public ActionCommand TryAgainCommand { get; private set; }

        public string SyncStatus
        {
            get { return syncStatus; }
            set {
                syncStatus = value;
                RaisePropertyChanged("SyncStatus");
            }
        }

        public void Sync()
        {
            this.SyncStatus = ApplicationMessages.SyncStarting;
            // Only Disconnected stops here, and any other status goes on to the sync; the same
            // text is shown in an alert and left as the status.
            if (internetMonitor.InternetConnectionStatus == InternetConnectionStatus.Disconnected)
            {
                dialogService.ShowErrorAlert("No internet connection detected. You must be connected to the internet to sync with your Pelralor device. Check your settings and try again.");
                StopSync("No internet connection detected. You must be connected to the internet to sync with your Pelralor device. Check your settings and try again.");
                return;
            }

            // Set before the Bluetooth check: if the user is asked to enable Bluetooth, this flag
            // is what OnBluetoothEnabledStatusChangedInService uses to know a sync is waiting.
            IsCallingServer = true;
            UpdateCanTryAgainCommandStatus(false);
            if (bluetoothService.IsBluetoothEnabled)
            {
                StartSync();
            }
            else
            {
                dialogService.ShowConfirmationAlert(DialogTitles.EnableBluetooth, ApplicationMessages.EnableBluetoothToSync).Subscribe((userWantsToEnableBluetooth) => HandleEnableBluetoothUserPrompt(userWantsToEnableBluetooth));
            }
        }

        void StartSync()
        {
            // Each status is shown through the description lookup; on completion StopSync() runs
            // without a message, so the last status text stays on screen.
            syncService.Sync()
                .ObserveOn(Schedulers.UIThread)
                .Subscribe(
                syncStatus => OnChangeInSyncStatus(syncStatus),
                (error) => OnErrorInSync(error),
                () =>
                {
                    StopSync();
                });
        }


        void OnErrorInSync(Exception error)
        {
            // Replaces the status with the error text, shows it as an alert, then ends the attempt
            // so Try Again is enabled.
            this.SyncStatus = "There was an error when syncing with your Pelralor device. Ensure your Pelralor device is in sync mode and bluetooth is enabled on this device. \n\nTo place your Pelralor device in sync mode hold the button on it until all lights are displayed then release.";
            dialogService.ShowErrorAlert("There was an error when syncing with your Pelralor device. Ensure your Pelralor device is in sync mode and bluetooth is enabled on this device. \n\nTo place your Pelralor device in sync mode hold the button on it until all lights are displayed then release.");
            StopSync();
        }

        void OnChangeInSyncStatus(SyncStatus syncStatus)
        {
            this.SyncStatus = SyncStatusDescription.LookUp[syncStatus];
        }

        void HandleEnableBluetoothUserPrompt(bool userWantsToEnableBluetooth)
        {
            if (userWantsToEnableBluetooth)
            {
                EnableBluetooth();
            }
            else
            {
                StopSync(ApplicationMessages.UnableToSyncAsBluetoothNotEnabled);
            }
        }

        void EnableBluetooth()
        {
            // A true return starts nothing here; the sync starts later, when the listener reports
            // Bluetooth enabled while IsCallingServer is still set.
            if (!bluetoothService.EnableBluetooth())
            {
                dialogService.ShowErrorAlert(ApplicationMessages.BluetoothCannotBeEnabledMessage);
                StopSync(ApplicationMessages.UnableToSyncAsBluetoothNotEnabled);
            }
        }


        void OnBluetoothEnabledStatusChangedInService(bool status)
        {
            // Also true while a started sync is running, so a Bluetooth change at that time calls
            // StartSync again on enable or StopSync on disable.
            if (IsCallingServer)
            {
                if (bluetoothService.IsBluetoothEnabled)
                {
                    StartSync();
                }
                else
                {
                    StopSync(ApplicationMessages.UnableToSyncAsBluetoothNotEnabled);
                }
            }
        }

        void StopSync(String message)
        {
            // Sets the shown reason, then applies the same reset as the completion path.
            this.SyncStatus = message;
            StopSync();
        }

        void StopSync()
        {
            IsCallingServer = false;
            UpdateCanTryAgainCommandStatus(true);
        }

        void UpdateCanTryAgainCommandStatus(bool canTryAgain)
        {
            // The field must be stored before raising CanExecuteChanged, because the command's
            // predicate reads it when the UI re-queries.
            this.canTryAgain = canTryAgain;
            TryAgainCommand.RaiseCanExecuteChanged(null);
        }

        bool disposed = false;

        protected override void Dispose(bool disposing)
        {
            // The disposed guard makes repeated Dispose calls unsubscribe and call the base only
            // once.
            if (!disposed)
            {
                if (disposing)
                {
                    if (isBluetoothEnabledListener != null)
                    {
                        isBluetoothEnabledListener.Unsubscribe();
                    }
                }

                disposed = true;
                base.Dispose(disposing);
            }
        }
    }
}
