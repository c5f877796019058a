/*
 * Shows the currently paired device and lets the user remove it. OnCreate builds a
 * DeviceDetailsViewModel from resolved services and the hosting MainActivity's navigation.
 * OnCreateView then inflates the layout, finds the controls, fills the three labels once from the
 * view model's CurrentPairedDevice and binds the remove button to RemoveDeviceCommand. OnDestroy
 * disposes the view model.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using EvviTo.Android.Controls.Buttons;
using EvviTo.Shared;

namespace EvviTo.Android
{
    public class DeviceDetailsFragment : EvviToFragment
    {
        DeviceDetailsViewModel viewModel;

        TextView evviToDeviceIdLabel;
        TextView userDeviceNameLabel;
        TextView pairedDateLabel;
        LoadingButton removeButton;
        ProgressBar removeProgressBar;

		public static DeviceDetailsFragment newInstance()
		{
            var fragment = new DeviceDetailsFragment();
			return fragment;
		}	

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
            // Built here, before OnCreateView runs, because SetDeviceDetails and the button
            // binding both read viewModel.
            BuildViewModel();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
            viewModel.Dispose();
		}

		private void BuildViewModel()
		{
			// The cast requires the host activity to be MainActivity; any other host throws
			// InvalidCastException here.
			var viewModelConfiguration = new ViewModelConfiguration
			{
				NavigateToView = ((MainActivity)Activity).NavigateToPath
			};

			var currentPairedDevice = Bootstrapper.Resolve<ICurrentPairedDevice>();
            var userDialogService = new AndroidUserDialogService(Activity);
            var internetConnectionStatusMonitor = Bootstrapper.Resolve<IInternetConnectionStatusMonitor>();
            viewModel = new DeviceDetailsViewModel(viewModelConfiguration, currentPairedDevice, userDialogService, internetConnectionStatusMonitor);
		}

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.DeviceDetailsView, container, false);

            // Order matters: the labels must be found before SetDeviceDetails writes to them, and
            // the button must be found before it is bound.
            BindUIControls(view);
            SetDeviceDetails();
            BindUIControlsToViewModel();

            return view;
        }

        private void BindUIControls(View view)
        {
            evviToDeviceIdLabel = (TextView)view.FindViewById(Resource.Id.DeviceDetailsEvviToId);
            userDeviceNameLabel = (TextView)view.FindViewById(Resource.Id.UserDeviceNameLabel);
            pairedDateLabel = (TextView)view.FindViewById(Resource.Id.PairedDateLabel);
            removeButton = (LoadingButton)view.FindViewById(Resource.Id.RemoveButton);

			removeProgressBar = (ProgressBar)view.FindViewById(Resource.Id.RemoveProgressBar);
			// Tints the spinner's indeterminate drawable with the app blue; SrcIn keeps the
			// drawable's shape and replaces its color.
			removeProgressBar.IndeterminateDrawable.SetColorFilter(Resources.GetColor(Resource.Color.evvito_blue), global::Android.Graphics.PorterDuff.Mode.SrcIn);
        }

        private void SetDeviceDetails()
        {
            evviToDeviceIdLabel.Text = $"[{viewModel.CurrentPairedDevice.EvviToDeviceId}]";
            userDeviceNameLabel.Text = $"Paired with {viewModel.CurrentPairedDevice.UserDeviceName}";
            // The labels are set once, from the values present when the view is created. "F" is
            // the current culture's full date and long time pattern.
            pairedDateLabel.Text = $"Paired on {viewModel.CurrentPairedDevice.DateAdded.ToString("F")}";
        }

        private void BindUIControlsToViewModel()
        {
            ViewBinder.BindLoadingButtonToCommand(removeButton, removeProgressBar, viewModel.RemoveDeviceCommand, viewModel, AccessibilityDescription.RemoveDeviceButton);
        }
    }
}
