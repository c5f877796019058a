/*
 * Confirms a completed pairing with one button. OnCreate builds a SuccessfullyPairedViewModel that
 * needs only MainActivity's navigation callback. OnCreateView inflates the layout and binds the
 * button to CompletePairingCommand, and OnDestroy disposes the view model.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using EvviTo.Shared;

namespace EvviTo.Android
{
    public class SuccessfullyPairedDeviceFragment : EvviToFragment
    {
        SuccessfullyPairedViewModel viewModel;
        Button completePairingButton;

        public static SuccessfullyPairedDeviceFragment newInstance()
        {
            var fragment = new SuccessfullyPairedDeviceFragment();
            return fragment;
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Built in OnCreate so the view model exists before OnCreateView binds the button to
            // its command.
            BuildViewModel();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            viewModel.Dispose();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.SuccessfullyPairedView, container, false);

            BindUIControls(view);
            // Controls must be found before binding, because BindUIControlsToViewModel reads
            // completePairingButton.
            BindUIControlsToViewModel();

            return view;
        }

        private void BuildViewModel()
        {
			// The cast requires the hosting activity to be MainActivity; the view model navigates
			// through its NavigateToPath.
			var viewModelConfiguration = new ViewModelConfiguration
			{
				NavigateToView = ((MainActivity)Activity).NavigateToPath
			};

			viewModel = new SuccessfullyPairedViewModel(viewModelConfiguration);
        }

        private void BindUIControls(View view)
        {
            completePairingButton = (Button)view.FindViewById(Resource.Id.CompletePairingButton);
        }

        private void BindUIControlsToViewModel()
        {
            ViewBinder.BindButtonToCommand(completePairingButton, viewModel.CompletePairingCommand, AccessibilityDescription.CompletePairingButton);   
        }
    }
}
