/*
 * Drives the screen that scans for nearby devices over Bluetooth and pairs the chosen one.
 * Initialise either reattaches to a pairing the pairing service already has running or starts a
 * scan. Scan results arrive on the UI scheduler into availableDevices, which the view reads
 * through AvailableBluetoothDevices. The Pair command asks for confirmation, stops the scan and
 * pairs the selected device. It then navigates to the success view or shows an error chosen by
 * exception type and internet status. IsSearching and the inherited IsCallingServer flag together
 * decide whether Search Again is enabled, so each change to them re-raises that command's
 * CanExecuteChanged.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using EvviTo.Shared.Exceptions;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class FindDevicesViewModel : ViewModelBase
    {
        /// <summary>
        /// This is the sentinel for no selection; PairCommand stays disabled while the index equals
        /// it.
        /// </summary>
        private const int NoSelectedIndex = -1;
        private readonly IBluetoothService bluetoothService;
        /// <summary>
        /// These hold the subscriptions to the scan and to pairing. Each new scan or pairing
        /// overwrites the stored one, and Dispose disposes whatever is held.
        /// </summary>
        private IDisposable bluetoothScanListener;
        private IDisposable pairingListener;
        private readonly List<EvviToDevice> availableDevices;
        private int selectedAvailableDeviceIndex;
        private string searchStatus;
        private bool isSearching;
        private string pairingInstructions;
        private IUserDialogService userDialog;
        private IUserDevicePairingService userDevicePairingService;
        private bool disposed;
        private IInternetConnectionStatusMonitor internetMonitor;

        /// <summary>
        /// The configuration must supply a navigation callback, or ConfigureViewModel throws.
        /// Commands are built before the index is set because the SelectedAvailableDeviceIndex
        /// setter raises PairCommand's CanExecuteChanged, which would fail on a null command.
        /// </summary>
        public FindDevicesViewModel(IBluetoothService bluetoothService, IViewModelConfiguration viewModelConfiguration, IUserDialogService userDialog, IUserDevicePairingService userDevicePairingService, IInternetConnectionStatusMonitor internetMonitor)
        {
            this.internetMonitor = internetMonitor;
            this.userDevicePairingService = userDevicePairingService;
            this.userDialog = userDialog;
            this.bluetoothService = bluetoothService;
            ConfigureViewModel(viewModelConfiguration);
            availableDevices = new List<EvviToDevice>();
            BuildCommands();
            SelectedAvailableDeviceIndex = NoSelectedIndex;
        }

        private void ConfigureViewModel(IViewModelConfiguration viewModelConfiguration)
        {
            if (viewModelConfiguration.NavigateToView == null)
            {
                throw new ArgumentNullException("NavigateToView");
            }
            NavigateToView = viewModelConfiguration.NavigateToView;
        }

        private void BuildCommands()
        {
            // Search Again is allowed only when no scan is running and no pairing call is in
            // flight. Pair is allowed only while a device row is selected.
            SearchAgainCommand = new ActionCommand(OnSearchAgainCommandExecuted, p => !IsSearching && !IsCallingServer);
            PairCommand = new ActionCommand(OnPairCommandExecuted, p => SelectedAvailableDeviceIndex != NoSelectedIndex);
        }

        public IReadOnlyList<EvviToDevice> AvailableBluetoothDevices
        {
            get
            {
                return availableDevices.AsReadOnly();
            }
        }

        Action<ApplicationPath> NavigateToView { get; set; }

        public ActionCommand SearchAgainCommand { get; private set; }

        public ActionCommand PairCommand { get; private set; }

        /// <summary>
        /// Every set, even to the same value, raises the property change and re-evaluates
        /// PairCommand.
        /// </summary>
        public int SelectedAvailableDeviceIndex
        {
            get
            {
                return selectedAvailableDeviceIndex;
            }
            set
            {
                selectedAvailableDeviceIndex = value;
                NotifyListenersInterestedInChangingSelectedDeviceIndex(); 
            }
        }

        /// <summary>
        /// This returns at once when no scan is running, so the timeout and error paths can call it
        /// after a scan has already ended without stopping the service twice.
        /// </summary>
        public void StopSearchingForBluetoothDevices()
        {
            if (!IsSearching)
            {
                return;
            }
            bluetoothService.StopScanningForAvailableDevices();
            MarkSearchAsStopped();
        }

        public bool IsSearching
        {
            get
            {
                return isSearching;
            }

            set
            {
                isSearching = value;
                NotifyListenersInterestedInChangingIsSearching();
            }
        }

        public string SearchStatus
        {
            get
            {
                return searchStatus;
            }

            set
            {
                searchStatus = value;
                RaisePropertyChanged(nameof(SearchStatus));
            }
        }

        public string PairingInstructions
        {
            get
            {
                return pairingInstructions;
            }
            set
            {
                pairingInstructions = value;
                RaisePropertyChanged(nameof(PairingInstructions));
            }
        }

        /// <summary>
        /// When the pairing service reports a pairing still running, this reattaches to its result
        /// instead of scanning. It marks the view as not searching and sets the server-call flag,
        /// so Search Again stays disabled.
        /// </summary>
        public void Initialise()
        {
            if (userDevicePairingService.IsPairing)
            {
                SubscribeToOngoingPairingProcess();
                IsSearching = false;
                PairingInstructions = ApplicationMessages.PairingInstructions;
                NotifyListenersThatPairingHasStarted();
                return;
            }

            PairingInstructions = ApplicationMessages.FindingDevicesToPairInstructions;
            SearchForAvailableDevices();
        }

        private void SubscribeToOngoingPairingProcess()
        {
            // A subscription is made only when the service holds an observable. Success navigates
            // to the paired view, and an error restores the search state.
            if (userDevicePairingService.MostRecentPairingObservable != null)
            {
                pairingListener = userDevicePairingService.MostRecentPairingObservable
                    .ObserveOn(Schedulers.UIThread)
                        .Subscribe(unit => 
                        { 
                            OnSuccessfulPairing(); 
                        }, 
                        error => { OnErrorInPairing(error); }
                    );
            }
        }

        private void NotifyListenersInterestedInChangingSelectedDeviceIndex()
        {
            RaisePropertyChanged(nameof(SelectedAvailableDeviceIndex));
            PairCommand.RaiseCanExecuteChanged(null);
        }

        private void NotifyListenersInterestedInChangingIsSearching()
        {
            RaisePropertyChanged(nameof(IsSearching));
            SearchAgainCommand.RaiseCanExecuteChanged(null);
        }

        private void SearchForAvailableDevices()
        {
            // With Bluetooth off there is nothing to scan, so the user is alerted and sent back to
            // the how-to-pair view.
            if (!bluetoothService.IsBluetoothEnabled)
            {
                userDialog.ShowErrorAlert(ApplicationMessages.CannotSearchBluetoothDevicesAsNotEnabled);
                NavigateToView(ApplicationPath.HowToPair);
                return;
            }

            SearchForBluetoothDevices();
        }

        private void SearchForBluetoothDevices()
        {
            // State is reset before subscribing. Clearing the selection disables Pair, and
            // emptying the list keeps results from an earlier scan from mixing in.
            IsSearching = true;
            ResetSelectedAvailableDeviceIndex();
            SearchStatus = "Searching";

            ResetAvailableBluetoothDevices();
            // Timeout restarts its 30-second window after each found device. If neither a device
            // nor completion arrives in time, the sequence ends with a TimeoutException, which
            // OnErrorInBluetoothDeviceScan treats as a normal stop. Handlers run on the UI
            // scheduler, so the list and bound properties change on that thread.
            bluetoothScanListener = bluetoothService.ScanForAvailableDevices()
                    .ObserveOn(Schedulers.UIThread)
                    .Timeout(TimeSpan.FromSeconds(30), Schedulers.UIThread)
                    .Subscribe(foundDevice => 
                        OnAvailableBluetoothDeviceFound(foundDevice), 
                               error => OnErrorInBluetoothDeviceScan(error), 
                               () => OnSearchComplete()
                              );
        }

        private void ResetSelectedAvailableDeviceIndex()
        {
            SelectedAvailableDeviceIndex = NoSelectedIndex;
        }

        private void ResetAvailableBluetoothDevices()
        {
            availableDevices.Clear();
            RaisePropertyChanged(nameof(AvailableBluetoothDevices));
        }

        /// <summary>
        /// A scan that completes on its own still calls StopScanningForAvailableDevices on the
        /// service before the view is updated.
        /// </summary>
        private void OnSearchComplete()
        {
            bluetoothService.StopScanningForAvailableDevices();
            PairingInstructions = ApplicationMessages.FindingDevicesToPairInstructions;
            MarkSearchAsStopped();
        }

        /// <summary>
        /// This is the shared end state for completion, timeout, error and manual stop; the status
        /// text becomes the Search Again label.
        /// </summary>
        private void MarkSearchAsStopped()
        {
            SearchStatus = "Search Again";
            IsSearching = false;
        }

        /// <summary>
        /// Devices are appended in arrival order, and the list property is re-raised so the bound
        /// view refreshes.
        /// </summary>
        private void OnAvailableBluetoothDeviceFound(EvviToDevice foundDevice)
        {
            availableDevices.Add(foundDevice);
            RaisePropertyChanged(nameof(AvailableBluetoothDevices));
        }

        private void OnSearchAgainCommandExecuted(object obj)
        {
            SearchForAvailableDevices();
        }

        private void OnPairCommandExecuted(object obj)
        {
            // The confirmation dialog returns an observable of the user's answer; pairing
            // continues in OnPairingConfirmed.
            userDialog.ShowConfirmationAlert(DialogTitles.BeforePairingTitle,
                                             ApplicationMessages.BeforePairing)
                .Subscribe(isConfirmed => OnPairingConfirmed(isConfirmed));
        }

        private void OnPairingConfirmed(bool isConfirmed)
        {
            // Processing ends here if the dialog was declined or a server call is already in
            // flight.
            if (!isConfirmed || IsCallingServer) return;
            PairingInstructions = ApplicationMessages.PairingInstructions;
            // The server flag is set before the scan stops, so Search Again is already disabled
            // when MarkSearchAsStopped clears IsSearching. The selected index still points into
            // availableDevices, because stopping clears neither the list nor the selection.
            NotifyListenersThatPairingHasStarted();
            StopSearchingForBluetoothDevices();
            // Pairing fails with a TimeoutException if no result arrives within 120 seconds. Here
            // Timeout comes before ObserveOn, and the outcome is then moved to the UI scheduler.
            pairingListener = userDevicePairingService.PairWithEvviToDevice(availableDevices[SelectedAvailableDeviceIndex])
                .Timeout(TimeSpan.FromSeconds(120), Schedulers.UIThread)
                .ObserveOn(Schedulers.UIThread)
                    .Subscribe( unit => 
                    { 
                        OnSuccessfulPairing(); 
                    }, 
                    error => { OnErrorInPairing(error); }
                );
            }

        private void NotifyListenersThatPairingHasStarted()
        {
            IsCallingServer = true;
            SearchAgainCommand.RaiseCanExecuteChanged(null);
        }

        private void OnSuccessfulPairing()
        {
            Navigate(ApplicationPath.SuccessfullyPaired);
        }

        /// <summary>
        /// The server flag is cleared first so Search Again becomes usable again. Then one message
        /// is picked: a device already paired with another patient takes precedence over a lost
        /// connection, which takes precedence over the general pairing error.
        /// </summary>
        private void OnErrorInPairing(Exception error)
        {
            NotifyListenersThatPairingHasStopped();
            PairingInstructions = ApplicationMessages.FindingDevicesToPairInstructions;
            if (error is EvviToDevicePairedWithAnotherPatientException)
            {
                userDialog.ShowErrorAlert(ApplicationMessages.BluetoothDevicePairiedWithAnotherPatientMessage);
                return;
            }
            if (isNotConnectedToInternet())
            {
                userDialog.ShowErrorAlert(ApplicationMessages.NoInternetConnectionErrorMessage);
                return;
            }
            userDialog.ShowErrorAlert(ApplicationMessages.BluetoothDevicePairingErrorMessage);
        }

        private bool isNotConnectedToInternet()
        {
            return internetMonitor.InternetConnectionStatus == InternetConnectionStatus.Disconnected;
        }

        private void NotifyListenersThatPairingHasStopped()
        {
            IsCallingServer = false;
            SearchAgainCommand.RaiseCanExecuteChanged(null);
        }

        private void OnErrorInBluetoothDeviceScan(Exception error)
        {
            // A timeout means the 30-second window passed with no new device, so the scan stops
            // without an alert. Any other error is reported before stopping.
            if (error is TimeoutException)
            {
                StopSearchingForBluetoothDevices();
                return;
            }
            userDialog.ShowErrorAlert(ApplicationMessages.UnknownErrorWhenSearchingForAvailableDevices);
            StopSearchingForBluetoothDevices();
        }

        private void Navigate(ApplicationPath path)
        {
            NavigateToView(path);
        }

        /// <summary>
        /// The subscriptions are disposed only on an explicit Dispose, and the disposed flag stops
        /// a second call from running this again.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && bluetoothScanListener != null)
                {
                    bluetoothScanListener.Dispose();
                }
                if (disposing && pairingListener != null)
                {
                    pairingListener.Dispose();
                }
                disposed = true;
                base.Dispose(disposing);
            }
        }   
    }
}
