/*
 * Lists nearby Bluetooth devices, lets the user pick one with a radio button and pair it. OnCreate
 * builds a FindDevicesViewModel from MainActivity's Bluetooth and pairing services. OnCreateView
 * sets up the RecyclerView adapter over the view model's device list, binds the search and pair
 * buttons, subscribes five property listeners, then calls Initialise. A selection goes from a
 * row's radio button into SelectedAvailableDeviceIndex and comes back through a listener that
 * redraws the rows. Searching stops on pause and stop, and restarts on resume when
 * SearchAgainCommand allows it.
 */
using Android.OS;
using EvviTo.Shared;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using Android.Support.V7.Widget;
using Android.Content;
using System.Linq;
using Android.Text;
using EvviTo.Android.Controls.Buttons;

namespace EvviTo.Android
{
    public class FindDevicesFragment : EvviToFragment
    {
        FindDevicesViewModel viewModel;
        /// <summary>
        /// Listener handles, kept so OnDestroy can detach every callback that touches this
        /// fragment's views.
        /// </summary>
        PropertyListener<IReadOnlyList<EvviToDevice>> availableDevicesListener;
        PropertyListener<int> selectedIndexListener;
        PropertyListener<string> searchingStatusListener;
        PropertyListener<bool> isSearchingListener;
        PropertyListener<string> pairingInstructionsListener;

        FindDevicesAdapter findDevicesAdapter;
        RecyclerView availableDevicesRecycler;
        Button searchButton;
        LoadingButton pairButton;
        TextView instructionsTextView;
        ProgressBar searchProgressBar;
        ProgressBar pairProgressBar;

        public static FindDevicesFragment newInstance()
        {
            var fragment = new FindDevicesFragment();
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
            StopListeningToViewModel();
            viewModel.Dispose();
		}

		public override void OnPause()
		{
			base.OnPause();
            // Stops scanning whenever the fragment leaves the foreground. OnStop repeats the call,
            // so a normal pause-then-stop sequence sends the view model two stop requests.
            viewModel.StopSearchingForBluetoothDevices();
		}

		public override void OnStop()
		{
			base.OnStop();
			viewModel.StopSearchingForBluetoothDevices();
		}

        public override void OnResume()
        {
            base.OnResume();
            // Restarts the search on return to the foreground, but only if the command currently
            // allows it. OnResume also runs on first display, after OnCreateView has called
            // Initialise.
            if (viewModel.SearchAgainCommand.CanExecute(null))
            {
                viewModel.SearchAgainCommand.Execute(null);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.FindDevicesView, container, false);

            BindUIControls(view);
            ConfigureAvailableDevicesRecyclerView();
            BindUIControlsToViewModel();
            // Listeners are attached before Initialise, so changes it raises reach the adapter and
            // the labels.
            StartListeningToViewModel();
            viewModel.Initialise();

            return view;
        }

        private void BuildViewModel()
        {
            var userDialogService = new AndroidUserDialogService(Activity);

            var mainActivity = (MainActivity)Activity;
            var bluetoothService = mainActivity.EvviToBluetoothService;

			var viewModelConfiguration = new ViewModelConfiguration
			{
				NavigateToView = mainActivity.NavigateToPath
			};

            var internetConnectionStatusMonitor = Bootstrapper.Resolve<IInternetConnectionStatusMonitor>();
			viewModel = new FindDevicesViewModel(bluetoothService, viewModelConfiguration, userDialogService, mainActivity.UserDevicePairingService, internetConnectionStatusMonitor);
        }

        private void BindUIControls(View view)
        {
            availableDevicesRecycler = (RecyclerView)view.FindViewById(Resource.Id.AvailableDevicesRecyclerView);
            
            searchProgressBar = (ProgressBar)view.FindViewById(Resource.Id.SearchProgressBar);
            searchProgressBar.IndeterminateDrawable.SetColorFilter(Resources.GetColor(Resource.Color.evvito_blue), global::Android.Graphics.PorterDuff.Mode.SrcIn);
            
            searchButton = (Button)view.FindViewById(Resource.Id.SearchButton);
            instructionsTextView = (TextView)view.FindViewById(Resource.Id.PairingInstructionsTextView);

            pairButton = (LoadingButton)view.FindViewById(Resource.Id.PairButton);

            pairProgressBar = (ProgressBar)view.FindViewById(Resource.Id.PairProgressBar);
            pairProgressBar.IndeterminateDrawable.SetColorFilter(Resources.GetColor(Resource.Color.evvito_blue), global::Android.Graphics.PorterDuff.Mode.SrcIn);
        }

        private void BindUIControlsToViewModel()
        {
            ViewBinder.BindButtonToCommand(searchButton, viewModel.SearchAgainCommand, AccessibilityDescription.SearchAgainButton);
            ViewBinder.BindLoadingButtonToCommand(pairButton, pairProgressBar, viewModel.PairCommand, viewModel, AccessibilityDescription.PairButton);
        }

		private void ConfigureAvailableDevicesRecyclerView()
		{
            availableDevicesRecycler.SetLayoutManager(new LinearLayoutManager(Activity));
			// The adapter keeps the list object read here; later change notifications make it
			// re-read that same object.
			findDevicesAdapter = new FindDevicesAdapter(viewModel.AvailableBluetoothDevices, Activity, viewModel);
			availableDevicesRecycler.SetAdapter(findDevicesAdapter);
		}

		private void StartListeningToViewModel()
		{
			// The new value is ignored; the whole list is redrawn from the adapter's own list.
			availableDevicesListener = viewModel.AddPropertyListener(() => viewModel.AvailableBluetoothDevices, (x) => OnChangeInAvailableDevices());
            selectedIndexListener = viewModel.AddPropertyListener(() => viewModel.SelectedAvailableDeviceIndex, OnChangeInSelectedAvailableDeviceIndex);
            searchingStatusListener = viewModel.AddPropertyListener(() => viewModel.SearchStatus, (status) => searchButton.Text = status);
            isSearchingListener = viewModel.AddPropertyListener(() => viewModel.IsSearching, OnIsSearchingChanged);
            pairingInstructionsListener = viewModel.AddPropertyListener(() => viewModel.PairingInstructions, (value) => instructionsTextView.Text = value);
		}

		private void StopListeningToViewModel()
		{
			availableDevicesListener.Unsubscribe();
			selectedIndexListener.Unsubscribe();
            searchingStatusListener.Unsubscribe();
            isSearchingListener.Unsubscribe();
            pairingInstructionsListener.Unsubscribe();
		}

        private void OnChangeInAvailableDevices()
        {
            findDevicesAdapter.NotifyDataSetChanged();
        }

        private void OnChangeInSelectedAvailableDeviceIndex(int selectedIndex)
        {
            findDevicesAdapter.selectedItem = selectedIndex;
            // All rows are rebound so the previously checked radio button clears. For example,
            // with five devices and index 2 selected, rows 0 to 4 rebind and only row 2 ends up
            // checked.
            findDevicesAdapter.NotifyItemRangeChanged(0, viewModel.AvailableBluetoothDevices.Count);
        }

        private void OnIsSearchingChanged(bool isSearching)
        {
            // The instructions and the spinner swap places. Invisible keeps their layout space, so
            // the screen does not shift.
            instructionsTextView.Visibility = isSearching ? ViewStates.Invisible : ViewStates.Visible;
			searchProgressBar.Visibility = isSearching ? ViewStates.Visible : ViewStates.Invisible;
        }

        /// <summary>
        /// One row: a device name and a radio button whose click writes the row's position into the
        /// view model's selection.
        /// </summary>
        class FindDevicesViewHolder : RecyclerView.ViewHolder
        {
            public TextView deviceDescriptionTextView;
            public RadioButton deviceRadioButton;

            FindDevicesViewModel viewModel;

            public FindDevicesViewHolder(View itemView, FindDevicesViewModel viewModel) : base(itemView)
            {
                this.viewModel = viewModel;
                deviceDescriptionTextView = (TextView)itemView.FindViewById(Resource.Id.DeviceDescriptionTextView);
                deviceRadioButton = (RadioButton)itemView.FindViewById(Resource.Id.DeviceRadioButton);
                // Subscribed once, when the holder is created, so reusing the holder for other
                // positions does not add more handlers.
                deviceRadioButton.Click += OnDeviceChoosen;
            }

            private void OnDeviceChoosen(object sender, EventArgs e)
            {
                // LayoutPosition is read at click time, so it gives the row's current position
                // even after the holder has been recycled.
                viewModel.SelectedAvailableDeviceIndex = this.LayoutPosition;
            }
        }

		public class FindDevicesAdapter : RecyclerView.Adapter
		{
			IReadOnlyList<EvviToDevice> devices;
            Context activityContext;
            FindDevicesViewModel viewModel;

            /// <summary>
            /// Position of the checked row. The value -1 matches no position, so no row is checked
            /// until a selection arrives.
            /// </summary>
            public int selectedItem = -1;

			public FindDevicesAdapter(IReadOnlyList<EvviToDevice> devices, Context activityContext, FindDevicesViewModel viewModel)
			{
                this.viewModel = viewModel;
				this.activityContext = activityContext;
				this.devices = devices;
			}

			public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
			{
                var itemView = LayoutInflater.From(activityContext).Inflate(Resource.Layout.FindDevicesRow, parent, false);
                // Each holder gets the view model so its radio button can set the selection
                // directly.
                var viewHolder = new FindDevicesViewHolder(itemView, viewModel);
				return viewHolder;
			}

			public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				var castHolder = holder as FindDevicesViewHolder;
				// The row text is only the device's Name; position indexes the same list that
				// ItemCount reports.
				var deviceDescription = devices[position].Name;
				castHolder.deviceDescriptionTextView.Text = deviceDescription;
				// Checked is set on every bind, which clears the check from recycled rows that
				// showed the old selection.
				castHolder.deviceRadioButton.Checked = position == selectedItem;
			}

			public override int ItemCount
			{
				get
				{
					return devices.Count;
				}
			}
		}
    }
}
