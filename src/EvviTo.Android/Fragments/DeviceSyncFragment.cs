/*
 * Runs a device sync as soon as its view is created and mirrors its progress on screen. OnCreate
 * builds a DeviceSyncViewModel from the MainActivity's sync and Bluetooth services. OnCreateView
 * finds the controls, binds the try-again button, subscribes listeners for SyncStatus and
 * IsCallingServer, then starts Sync. OnDestroy unsubscribes those listeners and disposes the view
 * model, so it expects OnCreateView to have run first.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using EvviTo.Shared;

namespace EvviTo.Android
{
    public class DeviceSyncFragment : EvviToFragment
    {
        ProgressBar deviceSyncProgressBar;
        TextView syncStatusTextView;

        DeviceSyncViewModel viewModel;

        Button tryAgainButton;
        /// <summary>
        /// Handles kept so OnDestroy can detach the callbacks that touch this fragment's views.
        /// </summary>
        PropertyListener<string> syncStatusListener;
        PropertyListener<bool> isCallingServerListener;
        
        public static DeviceSyncFragment newInstance()
        {
            var fragment = new DeviceSyncFragment();
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            BuildViewModel();
        }

        public override void OnDestroy()
		{
            base.OnDestroy();
            // Detaches the listeners before disposing the view model, so no callback reaches this
            // fragment's views afterwards.
            StopListeningToViewModel();
            viewModel.Dispose();
		}

        private void BuildViewModel()
        {
            var userDialogService = new AndroidUserDialogService(Activity);

            // Requires the host to be MainActivity, which supplies the Bluetooth and sync services
            // and the navigation callback.
            var mainActivity = (MainActivity)Activity;
            var bluetoothService = mainActivity.EvviToBluetoothService;
            
			var viewModelConfiguration = new ViewModelConfiguration
			{
                NavigateToView = mainActivity.NavigateToPath
			};

            var deviceSyncService = mainActivity.DeviceSyncService;

            var internetConnectionMonitor = Bootstrapper.Resolve<IInternetConnectionStatusMonitor>();
            viewModel = new DeviceSyncViewModel(deviceSyncService, userDialogService, bluetoothService, viewModelConfiguration, internetConnectionMonitor);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DeviceSyncView, container, false);

            BindUIControls(view);
            BindUIControlsToViewModel();
            // Listeners are attached before Sync starts, so status and progress changes raised by
            // the sync reach the text view and the progress bar.
            StartListeningToViewModel();
            viewModel.Sync();

            return view;
        }

        private void BindUIControls(View view)
        {
            deviceSyncProgressBar = (ProgressBar)view.FindViewById(Resource.Id.DeviceSyncProgressBar);
			deviceSyncProgressBar.IndeterminateDrawable.SetColorFilter(Resources.GetColor(Resource.Color.evvito_blue), global::Android.Graphics.PorterDuff.Mode.SrcIn);
            syncStatusTextView = (TextView)view.FindViewById(Resource.Id.SyncStatusLabel);
            tryAgainButton = (Button)view.FindViewById(Resource.Id.TryAgainButton);
        }

        private void BindUIControlsToViewModel()
        {
            ViewBinder.BindButtonToCommand(tryAgainButton, viewModel.TryAgainCommand, AccessibilityDescription.TryAgainButton);
        }

        private void StartListeningToViewModel()
        {
            syncStatusListener = viewModel.AddPropertyListener(() => viewModel.SyncStatus, (status) => syncStatusTextView.Text = status);
            // Uses Gone rather than Invisible, so the progress bar takes no layout space while no
            // server call is in progress.
            isCallingServerListener = viewModel.AddPropertyListener(() => viewModel.IsCallingServer, (isCallingServer) => deviceSyncProgressBar.Visibility = isCallingServer ? ViewStates.Visible : ViewStates.Gone);
        }

        private void StopListeningToViewModel()
        {
            syncStatusListener.Unsubscribe();
            isCallingServerListener.Unsubscribe();
        }
    }
}
