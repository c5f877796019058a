/*
 * Backs the view that guides the user to turn on Bluetooth before searching for devices. A
 * property listener on the Bluetooth service keeps IsBluetoothEnabled in step with the service.
 * Every change re-raises the message text and both commands' CanExecuteChanged. Initialise reads
 * the current state once, and on a platform without Bluetooth it disables enabling and shows an
 * alert.
 */
using System;
using EvviTo.Shared.Exceptions;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class HowToPairViewModel : ViewModelBase
    {
        private readonly IBluetoothService bluetoothService;
        private bool isBluetoothEnabled;
        private PropertyListener<bool> isBluetoothEnabledListener;
        private readonly IUserDialogService dialogService;
        private bool disposed;
        /// <summary>
        /// This starts true and is cleared only in Initialise; once cleared, the enable command
        /// stays disabled.
        /// </summary>
        private bool isBluetoothSupported = true;

        public HowToPairViewModel(IBluetoothService bluetoothService, IUserDialogService dialogService, IViewModelConfiguration viewModelConfiguration)
        {
            ConfigureViewModel(viewModelConfiguration);
            this.dialogService = dialogService;
            this.bluetoothService = bluetoothService;
            StartListeningToBluetoothServices();
            BuildCommands();
        }

        private void ConfigureViewModel(IViewModelConfiguration viewModelConfiguration)
        {
            if (viewModelConfiguration.NavigateToView == null)
            {
                throw new ArgumentNullException("NavigateToView");
            }
            NavigateToView = viewModelConfiguration.NavigateToView;
        }

        public void Initialise()
        {
            try
            {
                // Reading IsBluetoothEnabled is where the service signals an unsupported platform,
                // by throwing BluetoothNotSupportedException.
                IsBluetoothEnabled = bluetoothService.IsBluetoothEnabled;
            }
            catch (BluetoothNotSupportedException)
            {
                isBluetoothSupported = false;
                dialogService.ShowErrorAlert(ApplicationMessages.BluetoothNotSupportedMessage);
                NotifyListenersOfChangedInBluetoothStatus();
            }
        }

        private void StartListeningToBluetoothServices()
        {
            isBluetoothEnabledListener = bluetoothService.AddPropertyListener(() => bluetoothService.IsBluetoothEnabled, OnBluetoothEnabledStatusChangedInService);
        }

        /// <summary>
        /// This clears the server flag set in OnEnableBluetoothCommandExecuted, since the service
        /// has now reported its new state.
        /// </summary>
        private void OnBluetoothEnabledStatusChangedInService(bool isBluetoothEnabled)
        {
            IsBluetoothEnabled = isBluetoothEnabled;
            IsCallingServer = false;
        }

        private void BuildCommands()
        {
            // Enable is offered only while Bluetooth is off on a platform that supports it. Find
            // Devices is offered only while Bluetooth is on.
            EnableBluetoothCommand = new ActionCommand(OnEnableBluetoothCommandExecuted, p => !IsBluetoothEnabled && isBluetoothSupported);
            FindDevicesCommand = new ActionCommand(OnFindDevicesCommandExecuted, p => IsBluetoothEnabled);
        }

        private void OnEnableBluetoothCommandExecuted(object obj)
        {
            // When EnableBluetooth returns false, an alert is shown and no wait begins. When it
            // returns true, the server flag stays set until the listener reports the change.
            if (!bluetoothService.EnableBluetooth())
            {
                dialogService.ShowErrorAlert(ApplicationMessages.BluetoothCannotBeEnabledMessage);
                return;
            }
            IsCallingServer = true;
        }

        private void OnFindDevicesCommandExecuted(object obj)
        {
            NavigateToView(ApplicationPath.FindDevices);
        }

        private Action<ApplicationPath> NavigateToView { get; set; }

        public ActionCommand EnableBluetoothCommand { get; private set; }

        public ActionCommand FindDevicesCommand { get; private set; }

        public bool IsBluetoothEnabled
        {
            get
            {
                return isBluetoothEnabled;
            }

            set
            {
                isBluetoothEnabled = value;
                NotifyListenersOfChangedInBluetoothStatus();
            }
        }

        private void NotifyListenersOfChangedInBluetoothStatus()
        {
            RaisePropertyChanged(nameof(IsBluetoothEnabled));
            RaisePropertyChanged(nameof(BluetoothMessage));
            EnableBluetoothCommand.RaiseCanExecuteChanged(new EventArgs());
            FindDevicesCommand.RaiseCanExecuteChanged(new EventArgs());
        }

        /// <summary>
        /// This is derived from IsBluetoothEnabled and has no field of its own, so it is raised
        /// together with IsBluetoothEnabled.
        /// </summary>
        public string BluetoothMessage
        {
            get
            {
                return IsBluetoothEnabled ? "bluetooth enabled" : "enable bluetooth";
            }
        }

        /// <summary>
        /// This removes the Bluetooth property listener on an explicit dispose, and only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && isBluetoothEnabledListener != null)
                {
                    isBluetoothEnabledListener.Unsubscribe();
                }
                disposed = true;
                base.Dispose(disposing);
            }
        }  
    }
}
