/*
 * Shows the pairing help screen, with a loading button that enables Bluetooth and a button that
 * finds devices. Both buttons are bound to HowToPairViewModel commands through the shared view
 * binder. The model takes its Bluetooth service and navigation callback from the host, which is
 * cast to MainActivity, and an Android dialog service tied to that activity. The enable button's
 * label follows the model's BluetoothMessage, and its spinner follows IsCallingServer.
 */
using Android.OS;
using Android.Runtime;
using EvviTo.Android;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using EvviTo.Shared;

namespace EvviTo.Android
{
	public class HowToPairFragment : EvviToFragment
  	{
		HowToPairViewModel viewModel;
		Controls.Buttons.LoadingButton enableBluetoothButton;
		Button findDevicesButton;

		PropertyListener<string> bluetoothMessageListener;
		ProgressBar enableDeviceProgressBar;

		public static HowToPairFragment newInstance()
		{
			return new HowToPairFragment();
		}
        
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			BuildViewModel();
		}
        
		public override void OnDestroy()
		{
			// The base call disposes the view binder, which removes the button bindings. Only the
			// message listener remains to be removed here.
			base.OnDestroy();
			UnsubscribePropertyListeners();
			viewModel.Dispose();
		}
        
		void BuildViewModel()
		{
			// Activity is already attached in OnCreate, so the dialog service and the casts can
			// use it.
			var userDialogService = new AndroidUserDialogService(Activity);
			var bluetoothService = ((MainActivity)Activity).EvviToBluetoothService;
			var configuration = new ViewModelConfiguration();
			// Navigation requests from the model go straight to the hosting activity.
			configuration.NavigateToView = ((MainActivity)Activity).NavigateToPath;

			viewModel = new HowToPairViewModel(bluetoothService, userDialogService, configuration);
		}
        
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.HowToPairFragment, container, false);

			BindUIControls(view);
			// Bindings are made before Initialise so that state changes it causes reach the
			// buttons. The enabled state is also set from CanExecute when binding.
			BindUIControlsToViewModel();

			viewModel.Initialise();

			return view;
		}

		void BindUIControls(View view)
		{
			enableBluetoothButton = view.FindViewById<Controls.Buttons.LoadingButton>(Resource.Id.enableBluetoothButton);
    		findDevicesButton = view.FindViewById<Button>(Resource.Id.findDevicesButton);
			enableDeviceProgressBar = view.FindViewById<ProgressBar>(Resource.Id.enableDeviceProgressBar);
			enableDeviceProgressBar.IndeterminateDrawable
								   .SetColorFilter(Resources.GetColor(Resource.Color.gold), PorterDuff.Mode.SrcIn);
		}
        
		void BindUIControlsToViewModel()
		{
			ViewBinder.BindLoadingButtonToCommand(enableBluetoothButton, enableDeviceProgressBar, viewModel.EnableBluetoothCommand, viewModel, AccessibilityDescription.EnableBluetoothButton);
    		ViewBinder.BindButtonToCommand(findDevicesButton, viewModel.FindDevicesCommand, AccessibilityDescription.FindDevicesButton);

			BindEnableBluetoothButtonToBluetoothMessage();
       }
        
		void BindEnableBluetoothButtonToBluetoothMessage()
		{
			// Removes any listener from an earlier OnCreateView before binding to the newly found
			// button.
			bluetoothMessageListener?.Unsubscribe();
			bluetoothMessageListener = viewModel.AddPropertyListener(() => viewModel.BluetoothMessage, bluetoothMessage =>
			{
				enableBluetoothButton.Text = bluetoothMessage;
			});
		}

		void UnsubscribePropertyListeners()
		{
			bluetoothMessageListener.Unsubscribe();
		}
	}
}
