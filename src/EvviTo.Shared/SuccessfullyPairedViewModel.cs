/*
 * Backs the view shown after a successful pairing; its single command is always enabled and
 * navigates to the device list.
 */
using System;

namespace EvviTo.Shared
{
    public class SuccessfullyPairedViewModel : ViewModelBase
    {
        public SuccessfullyPairedViewModel(IViewModelConfiguration viewModelConfiguration)
        {
            ConfigureViewModel(viewModelConfiguration);
            BuildCommands();
        }

        /// <summary>
        /// This throws at construction when the configuration has no navigation callback, so the
        /// command never invokes a null delegate.
        /// </summary>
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
            CompletePairingCommand = new ActionCommand(OnCompletePairingExecuted, p => true);
        }

        Action<ApplicationPath> NavigateToView { get; set; }

        public ActionCommand CompletePairingCommand { get; private set; }

        private void OnCompletePairingExecuted(object obj)
        {
            NavigateToView(ApplicationPath.MyDevices);
        }
    }
}
