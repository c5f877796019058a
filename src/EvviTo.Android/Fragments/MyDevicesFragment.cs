/*
 * Shows the user's paired devices, or an empty-list message with a button to pair a new one.
 * OnCreate builds a MyDevicesViewModel from resolved API, patient and paired-device services.
 * OnCreateView finds the controls, sets up the RecyclerView with its adapter and spacing, binds
 * the pair button and three listeners, then calls Initialise. The listeners switch between spinner
 * and controls while a server call runs, and between the empty view and the list as the
 * PairedDevices count changes. Tapping a row passes its position to SelectDeviceCommand.
 */
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using EvviTo.Shared;
using System.Collections.Generic;
using System;
using Android.Content;

namespace EvviTo.Android
{
    public class MyDevicesFragment : EvviToFragment
    {
        RecyclerView myDevicesRecyclerView;
        MyDevicesAdapter myDevicesAdapter;
        MyDevicesViewModel viewModel;

        TextView emptyDeviceListMessageTextView;
        Button pairNewDeviceButton;
        LinearLayout emptyListview;
        LinearLayout pairedDeviceListView;

		/// <summary>
		/// Listener handles, kept so OnDestroy can detach the callbacks that touch this fragment's
		/// views.
		/// </summary>
		PropertyListener<IReadOnlyList<PairedDevice>> pairedDeviceListListener;
        PropertyListener<bool> isCallingServerListener;
        PropertyListener<string> emptyDeviceListMessageListener;

        ProgressBar findingDevicesProgressBar;
        RelativeLayout myDevicesSpinnerLayout;
        RelativeLayout myDevicesControlsLayout;

        public static MyDevicesFragment newInstance()
        {
            var fragment = new MyDevicesFragment();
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
            // Relies on BindUIControlsToViewModel having set all three listeners, which happens in
            // OnCreateView.
            UnsubscribePropertyListeners();
            viewModel.Dispose();
		}

        private void BuildViewModel()
        {
			// Navigation goes through MainActivity.NavigateToPath, so the host must be
			// MainActivity or the cast throws.
			var viewModelConfiguration = new ViewModelConfiguration
			{
				NavigateToView = ((MainActivity)Activity).NavigateToPath
			};

			var patientService = Bootstrapper.Resolve<IPatientService>();
			var apiClient = Bootstrapper.Resolve<IEvviToApiClient>();
			var currentPairedDevice = Bootstrapper.Resolve<ICurrentPairedDevice>();
            var userDialogService = new AndroidUserDialogService(Activity);
            var internetConnectionStatusMonitor = Bootstrapper.Resolve<IInternetConnectionStatusMonitor>();
            viewModel = new MyDevicesViewModel(viewModelConfiguration, apiClient, patientService, userDialogService, currentPairedDevice, internetConnectionStatusMonitor);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.MyDevicesView, container, false);

            BindUIControls(view);
            ConfigureMyDevicesRecyclerView();
            BindUIControlsToViewModel();
            // Called after the listeners are attached, so state changes raised while loading reach
            // the views.
            viewModel.Initialise();

            return view;
        }

        private void BindUIControls(View view)
        {
            myDevicesRecyclerView = (RecyclerView)view.FindViewById(Resource.Id.MyDevicesRecyclerView);
            pairNewDeviceButton = (Button)view.FindViewById(Resource.Id.PairNewDeviceButton);
            emptyListview = (LinearLayout)view.FindViewById(Resource.Id.EmptyListview);
			emptyDeviceListMessageTextView = (TextView)view.FindViewById(Resource.Id.EmptyDeviceListMessageTextView);
            pairedDeviceListView = (LinearLayout)view.FindViewById(Resource.Id.PairedDevicesList);

			findingDevicesProgressBar = (ProgressBar)view.FindViewById(Resource.Id.FindingDevicesProgressBar);
			findingDevicesProgressBar.IndeterminateDrawable.SetColorFilter(Resources.GetColor(Resource.Color.evvito_blue), global::Android.Graphics.PorterDuff.Mode.SrcIn);
            myDevicesSpinnerLayout = (RelativeLayout)view.FindViewById(Resource.Id.MyDevicesSpinnerLayout);
            myDevicesControlsLayout = (RelativeLayout)view.FindViewById(Resource.Id.MyDevicesControlsLayout);
        }

        private void ConfigureMyDevicesRecyclerView()
		{
            myDevicesRecyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
            // Adds 20 pixels below each row.
            myDevicesRecyclerView.AddItemDecoration(new VerticalSpaceItemDecoration(20));
			// The adapter keeps the list object read here; the PairedDevices listener only asks it
			// to redraw from that object.
			myDevicesAdapter = new MyDevicesAdapter(viewModel.PairedDevices, Activity, viewModel);
			myDevicesRecyclerView.SetAdapter(myDevicesAdapter);
        }

        private void BindUIControlsToViewModel()
        {
            ViewBinder.BindButtonToCommand(pairNewDeviceButton, viewModel.PairNewDeviceCommand, AccessibilityDescription.PairNewDeviceButton);
            emptyDeviceListMessageListener = viewModel.AddPropertyListener(() => viewModel.EmptyDeviceListMessage, (message) => emptyDeviceListMessageTextView.Text = message);
            StartListeningToPairedDevicesProperty();
            StartListeningToIsCallingServerProperty();
        }

        private void StartListeningToPairedDevicesProperty()
        {
			pairedDeviceListListener = viewModel.AddPropertyListener(() => viewModel.PairedDevices, (pairedDevices) =>
			{
				// Exactly one of the two views is shown. A count of 0 shows the empty view and
				// hides the list; any other count does the reverse.
				emptyListview.Visibility = pairedDevices.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
				pairedDeviceListView.Visibility = pairedDevices.Count == 0 ? ViewStates.Gone : ViewStates.Visible;
				// Redraws every row from the adapter's list; no per-item change is reported.
				myDevicesAdapter.NotifyDataSetChanged();
			});
        }

        private void StartListeningToIsCallingServerProperty()
        {
            isCallingServerListener = viewModel.AddPropertyListener(() => viewModel.IsCallingServer, (isCallingServer) =>
            {
                // The spinner and the controls are never shown together; Gone removes the hidden
                // one from the layout.
                myDevicesSpinnerLayout.Visibility = isCallingServer ? ViewStates.Visible : ViewStates.Gone;
                myDevicesControlsLayout.Visibility = isCallingServer ? ViewStates.Gone : ViewStates.Visible;
            });
        }

        private void UnsubscribePropertyListeners()
        {
            pairedDeviceListListener.Unsubscribe();
            isCallingServerListener.Unsubscribe();
            emptyDeviceListMessageListener.Unsubscribe();
        }

		/// <summary>
		/// One row: the device id in brackets and the paired user-device name. The whole row is
		/// clickable.
		/// </summary>
		class MyDevicesViewHolder : RecyclerView.ViewHolder
		{
			public TextView evvitoDeviceId;
			public TextView userDeviceDescription;

            MyDevicesViewModel viewModel;

			public MyDevicesViewHolder(View itemView, MyDevicesViewModel viewModel) : base(itemView)
			{
                this.viewModel = viewModel;
				this.evvitoDeviceId = (TextView)itemView.FindViewById(Resource.Id.PairedDeviceIdTextView);
				this.userDeviceDescription = (TextView)itemView.FindViewById(Resource.Id.PairedUserDeviceDescriptionTextView);

                // Subscribed once per holder, so recycling a holder does not stack handlers.
                itemView.Click += OnDeviceClicked;
			}

            private void OnDeviceClicked(object sender, EventArgs e)
            {
                // AdapterPosition is read at click time and passed as the command parameter,
                // giving the row's index in the adapter's list.
                viewModel.SelectDeviceCommand.Execute(this.AdapterPosition);
            }
		}

		public class MyDevicesAdapter : RecyclerView.Adapter
		{
			/// <summary>
			/// Holds the list object given at construction; ItemCount and binding both read it.
			/// </summary>
			IReadOnlyList<PairedDevice> devices;
            Context activityContext;
            MyDevicesViewModel viewModel;

			public MyDevicesAdapter(IReadOnlyList<PairedDevice> devices, Context activityContext, MyDevicesViewModel viewModel)
			{
                this.viewModel = viewModel;
				this.activityContext = activityContext;
				this.devices = devices;
			}

			public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
			{
				var itemView = LayoutInflater.From(activityContext).Inflate(Resource.Layout.MyDevicesRow, parent, false);
                var viewHolder = new MyDevicesViewHolder(itemView, viewModel);
				return viewHolder;
			}

			public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
			{
				var castHolder = holder as MyDevicesViewHolder;

                // The id is wrapped in square brackets, the same format the details screen uses.
                castHolder.evvitoDeviceId.Text = "[" + devices[position].EvviToDeviceId + "]";
                castHolder.userDeviceDescription.Text = "Paired with " + devices[position].UserDeviceName; 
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

    /// <summary>
    /// Gives each RecyclerView item a fixed gap below it. The height is in pixels, as item offsets
    /// are.
    /// </summary>
    public class VerticalSpaceItemDecoration: RecyclerView.ItemDecoration {
        private int verticalSpaceHeight;

        public VerticalSpaceItemDecoration(int verticalSpaceHeight) {
            this.verticalSpaceHeight = verticalSpaceHeight;
        }

        public override void GetItemOffsets(global::Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state) {
            // Only the bottom offset is set, so every item, the last one included, gets the gap
            // below it and none gets space above, left or right.
            outRect.Bottom = verticalSpaceHeight;
        }
    }
}
