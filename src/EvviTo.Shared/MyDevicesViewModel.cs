/*
 * Loads and lists the devices paired with the account's current patient, and routes to pairing or
 * to a device's details. Loading starts from the base class's internet-available hook. When no
 * current patient is known, PatientService first refreshes the account's patients, and then the
 * device list is fetched for that patient. Results and errors come back on the UI scheduler. Each
 * end path clears IsCallingServer and sets EmptyDeviceListMessage where the list may show nothing.
 * Selecting a device hands it to the shared ICurrentPairedDevice before navigating.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class MyDevicesViewModel : InternetStatusMonitoringViewModelBase
    {
        IEvviToApiClient apiClient;
        IDisposable getDevicesListener;
        /// <summary>
        /// This is initialized at declaration because SelectDeviceCommand's predicate reads its
        /// Count.
        /// </summary>
        List<PairedDevice> pairedDevices = new List<PairedDevice>();
        IPatientService patientService;
        IUserDialogService dialogService;
        ICurrentPairedDevice currentPairedDevice;
        string emptyDeviceListMessage;
        bool disposed = false;

        public MyDevicesViewModel(IViewModelConfiguration viewModelConfiguration, IEvviToApiClient apiClient, IPatientService patientService, IUserDialogService dialogService, ICurrentPairedDevice currentPairedDevice, IInternetConnectionStatusMonitor internetMonitor) : base(internetMonitor)
        {
            this.currentPairedDevice = currentPairedDevice;
            this.dialogService = dialogService;
            this.patientService = patientService;
            this.apiClient = apiClient;
            ConfigureViewModel(viewModelConfiguration);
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

        private void BuildCommands()
        {
            // Pairing a new device is always offered; selecting one is offered only when the list
            // has entries.
            PairNewDeviceCommand = new ActionCommand(OnPairNewDeviceCommandExecuted, p => true);
            SelectDeviceCommand = new ActionCommand(OnSelectDeviceCommandExecuted, 
                                                    prop => { return pairedDevices.Count > 0; });
        }

        Action<ApplicationPath> NavigateToView { get; set; }

        public ActionCommand PairNewDeviceCommand { get; private set; }

        public ActionCommand SelectDeviceCommand { get; private set; }

        public string EmptyDeviceListMessage
        {
            get
            {
                return emptyDeviceListMessage;
            }

            set
            {
                emptyDeviceListMessage = value;
                RaisePropertyChanged(nameof(EmptyDeviceListMessage));
            }
        }

        public IReadOnlyList<PairedDevice> PairedDevices
        {
            get
            {
                return pairedDevices.AsReadOnly();
            }
        }

        /// <summary>
        /// The server flag is raised before either branch, so both the direct fetch and the refresh
        /// path run with it set.
        /// </summary>
        public override void ActionToPerformWhenAfterIsInternetAvailableRaised()
        {
            base.ActionToPerformWhenAfterIsInternetAvailableRaised();
            IsCallingServer = true;
            if (patientService.IsCurrentPatientAvailable)
            {
                GetPairedDevices();
                return;
            }

            // The refresh fills CurrentPatient from the account's first patient. A failure here is
            // reported the same way as a failed device fetch.
            getDevicesListener = patientService.RefreshPatients()
                          .ObserveOn(Schedulers.UIThread)
                          .Subscribe(unit => { OnRefreshPatientsFinished(); },
                                     error => OnErrorWhenFetchingEvviToDevices(error));            
        }

        private void OnRefreshPatientsFinished()
        {
            if (patientService.IsCurrentPatientAvailable)
            {
                GetPairedDevices();
                return;
            }

		    // With no patient on the account, the list is cleared and the no-patients placeholder
		    // message is shown.
		    EmptyDeviceListMessage = ApplicationMessages.UserMessageWhenNoPatientsOnAccountOnPairedDevices;
            ClearPairedDevices();
            IsCallingServer = false;
        }

        private void GetPairedDevices()
        {
            // This reuses the field that held the refresh subscription, so Dispose reaches
            // whichever call was made last.
            getDevicesListener = apiClient.GetDevices(patientService.CurrentPatient.PatientId)
                                .ObserveOn(Schedulers.UIThread)
                                    .Subscribe(pairedDevices => OnEvviToDevicesFetched(pairedDevices),
                                               error => OnErrorWhenFetchingEvviToDevices(error));
        }

        /// <summary>
        /// The parameter shadows the field, hence this.pairedDevices. The list is replaced
        /// wholesale, and SelectDeviceCommand is re-evaluated because its predicate depends on the
        /// count.
        /// </summary>
        private void OnEvviToDevicesFetched(List<PairedDevice> pairedDevices)
        {
            if (pairedDevices.Count == 0)
            {
                EmptyDeviceListMessage = ApplicationMessages.UserMessageWhenNoPairedDevices;
            }
            this.pairedDevices.Clear();
            this.pairedDevices.AddRange(pairedDevices);
            RaisePropertyChanged(nameof(PairedDevices));
            SelectDeviceCommand.RaiseCanExecuteChanged(null);
            IsCallingServer = false;
        }

        private void OnErrorWhenFetchingEvviToDevices(Exception error)
        {
            IsCallingServer = false;
            ClearPairedDevices();

            // Both the dialog and the placeholder text are chosen by IsInternetAvailable. A lost
            // connection gets the no-internet wording, and anything else gets the general error.
            var dialogTitleAndMessage = IsInternetAvailable ? 
                ApplicationMessages.ErrorWhenGettingMyDevices : 
                ApplicationMessages.NoInternetConnectionErrorMessage;
            dialogService.ShowErrorAlert(dialogTitleAndMessage);

            EmptyDeviceListMessage = IsInternetAvailable ? ApplicationMessages.UserMessageWhenGettingGeneralErrorGettingPairedDevices : 
                ApplicationMessages.UserMessageWhenNoInternetAndGettingPairedDevices;
        }

        private void OnPairNewDeviceCommandExecuted(object obj)
        {
            // Pairing needs a current patient whose record is complete. For an incomplete one, a
            // confirmation dialog is shown, and accepting it leads to the dashboard instead of the
            // pairing guide.
            if (!patientService.IsCurrentPatientAvailable)
            {
                dialogService.ShowErrorAlert(ApplicationMessages.CannotPairDevicesWhenNoPatient);
                return;
            }
            if (!patientService.CurrentPatient.IsComplete)
            {
                dialogService.ShowConfirmationAlert(DialogTitles.IncompleteUser, ApplicationMessages.CannotPairDevicesWithIncompletePatient)
                    .Subscribe(confirmed => { OnIncompleteUserDialogDismissed(confirmed); });
                return;
            }
            NavigateToView(ApplicationPath.HowToPair);
        } 

        private void OnIncompleteUserDialogDismissed(bool confirmed)
        {
            if (confirmed)
            {
                NavigateToView(ApplicationPath.Dashboard);
            }
        }

        private void OnSelectDeviceCommandExecuted(object obj)
        {
            // The command parameter must be a boxed int index into the list. Anything else makes
            // the cast throw, and an out-of-range index throws on lookup.
            var deviceIndex = (int)obj;
            currentPairedDevice.CurrentPairedDevice = pairedDevices[deviceIndex];
            NavigateToView(ApplicationPath.DeviceDetails);
        }  

        private void ClearPairedDevices()
        {
            pairedDevices.Clear();
            RaisePropertyChanged(nameof(PairedDevices));
        }

        /// <summary>
        /// The latest fetch subscription is disposed on an explicit dispose, and only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing && getDevicesListener != null)
                {
                    getDevicesListener.Dispose();
                }
                disposed = true;
                base.Dispose(disposing);
            }
        } 
    }
}
