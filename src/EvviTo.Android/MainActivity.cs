/*
 * Launcher activity that hosts every screen as a fragment in content_frame. OnCreate resolves the
 * services, registers the connectivity and Bluetooth receivers and opens the login path.
 * NavigateToPath rebuilds the MainViewModel when the login state has changed, then executes its
 * navigate command. The view model is configured to call NavigateToView, which handles logout and
 * exit or swaps the fragment. The options menu and the back button are both driven by the current
 * view model.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Views;
using EvviTo.Shared;
using EvviTo.Shared.Services;
using Reachability.Net;

namespace EvviTo.Android
{
    [Activity(Label = "EvviTo", MainLauncher = true)]
    public class MainActivity : Activity
    {
        MainViewModel viewModel;
        PropertyListener<string> titleListener;
        IAuthenticationService authenticationService;
        /// <summary>
        /// The login state the current view model's menu was built for; NavigateToPath compares it
        /// with IsLoggedIn.
        /// </summary>
        bool isMenuForLoggedInUser;
        BroadcastReceiver connectivityReceiver;
        BroadcastReceiver bluetoothReceiver;

        public IBluetoothService EvviToBluetoothService { get; private set; }

        public IDeviceSyncService DeviceSyncService { get; private set; }

        public IUserDevicePairingService UserDevicePairingService { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Main);

            authenticationService = Bootstrapper.Resolve<IAuthenticationService>();
            EvviToBluetoothService = Bootstrapper.Resolve<IBluetoothService>();
            DeviceSyncService = Bootstrapper.Resolve<IDeviceSyncService>();
            UserDevicePairingService = Bootstrapper.Resolve<IUserDevicePairingService>();

            RegisterReceivers();
            // viewModel is still null here, so this call also builds the first view model, which
            // OnResume then uses.
            NavigateToPath(ApplicationPath.Login);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Runs on every resume, including the first one right after OnCreate.
            viewModel.AuthenticateUserCommand.Execute(null);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Undoes the two registrations made in RegisterReceivers during OnCreate.
            UnregisterReceiver(connectivityReceiver);
            UnregisterReceiver(bluetoothReceiver);
        }

        private void RegisterReceivers()
        {
            var statusNotifier = Bootstrapper.Resolve<IInternetConnectionStatusNotifier>();
            connectivityReceiver = new ConnectivityBroadcastReceiver(new AndroidReachability(this), statusNotifier);
            bluetoothReceiver = new BluetoothBroadcastReceiver(EvviToBluetoothService);
            RegisterReceiver(connectivityReceiver, new IntentFilter(ConnectivityManager.ConnectivityAction));
            RegisterReceiver(bluetoothReceiver, new IntentFilter(BluetoothAdapter.ActionStateChanged));
        }

        public void NavigateToPath(ApplicationPath path)
        {
            // Example: a model built while logged out has isMenuForLoggedInUser false; after login
            // IsLoggedIn is true, the values differ, and a new model is built before navigating.
            if (viewModel == null || isMenuForLoggedInUser != authenticationService.IsLoggedIn)
            {
                BuildViewModel();
            }
            viewModel.NavigateToPathCommand.Execute(path);
        }

        /// <summary>
        /// The view model reads its menu once, so a new one is built whenever the login state changes.
        /// </summary>
        private void BuildViewModel()
        {
            // Stops the previous model from setting Title; on the first build there is nothing to
            // unsubscribe.
            titleListener?.Unsubscribe();
            var viewModelConfiguration = new ViewModelConfiguration
            {
                NavigateToView = NavigateToView
            };
            viewModel = new MainViewModel(viewModelConfiguration, Bootstrapper.Resolve<IMenuFactory>(), authenticationService, new AndroidUserDialogService(this));
            isMenuForLoggedInUser = authenticationService.IsLoggedIn;
            titleListener = viewModel.AddPropertyListener(() => viewModel.Title, title => Title = title);
            // Makes the options menu be built again from the new model's GetMenu.
            InvalidateOptionsMenu();
        }

        private void NavigateToView(ApplicationPath path)
        {
            switch (path)
            {
                // Routes through NavigateToPath, which rebuilds the view model when IsLoggedIn no
                // longer matches the menu.
                case ApplicationPath.Logout:
                    NavigateToPath(ApplicationPath.Login);
                    return;
                case ApplicationPath.Exit:
                    Finish();
                    return;
            }
            // Any other path replaces whatever fragment content_frame holds; the commit is applied
            // later, not during this call.
            FragmentManager.BeginTransaction().Replace(Resource.Id.content_frame, CreateFragment(path)).Commit();
        }

        private Fragment CreateFragment(ApplicationPath path)
        {
            switch (path)
            {
                case ApplicationPath.Login:
                    return new LoginFragment();
                case ApplicationPath.MyDevices:
                    return MyDevicesFragment.newInstance();
                case ApplicationPath.DeviceDetails:
                    return DeviceDetailsFragment.newInstance();
                case ApplicationPath.HowToPair:
                    return HowToPairFragment.newInstance();
                case ApplicationPath.FindDevices:
                    return FindDevicesFragment.newInstance();
                case ApplicationPath.SuccessfullyPaired:
                    return SuccessfullyPairedDeviceFragment.newInstance();
                case ApplicationPath.DeviceSync:
                    return DeviceSyncFragment.newInstance();
                // Every path without a native fragment, including any added to ApplicationPath
                // later, is shown in the web view fragment.
                default:
                    return EvviToWebViewFragment.newInstance(path);
            }
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            var menuItems = viewModel.GetMenu();
            // Each item's id and order are its index in the array, so OnOptionsItemSelected can
            // pass ItemId back as that index; for example, the third item gets id 2.
            for (int index = 0; index < menuItems.Length; index++)
            {
                menu.Add(0, index, index, menuItems[index].DisplayText);
            }
            return true;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            viewModel.NavigateToSelectedPathIndexCommand.Execute(item.ItemId);
            return true;
        }

        public override void OnBackPressed()
        {
            viewModel.GoBackCommand.Execute(null);
            // The base OnBackPressed is never called, so the activity closes only when the view
            // model asks for it after going back.
            if (viewModel.ShouldExitApplication)
            {
                Finish();
            }
        }
    }
}
