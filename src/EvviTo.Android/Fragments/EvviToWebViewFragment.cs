/*
 * Shows one application page in a WebView, chosen by an ApplicationPath passed in the fragment
 * arguments. OnCreate builds a WebViewViewModel from resolved URL and connectivity services.
 * OnCreateView finds the controls, subscribes them to the model, configures the WebView and loads
 * the model's Url. The page progress bar follows load progress and server calls, and a spinner
 * replaces the WebView while the internet is unavailable. OnDestroy removes the listeners and
 * disposes the model.
 */
using System;
using Android.OS;
using Android.Runtime;
using EvviTo.Android;
using Android.Views;
using Android.Webkit;
using EvviTo.Shared;
using Android.Widget;
using Android.Graphics;

namespace EvviTo.Android
{
	public class EvviToWebViewFragment : EvviToFragment
	{
		const string ApplicationPathParameter = "ApplicationPath";
		WebViewViewModel viewModel;

		ProgressBar progressBar;
		ProgressBar internetStatusProgressBar; 
		WebView webview;
		RelativeLayout webviewSpinnerLayout;

		PropertyListener<bool> isInternetAvailableListener;
		PropertyListener<int> progressListener;
		PropertyListener<bool> isCallingServerListener;

		/// <summary>
		/// The path is stored in the arguments bundle so that Android can recreate the fragment
		/// showing the same page.
		/// </summary>
		public static EvviToWebViewFragment newInstance(ApplicationPath path)
		{
			Bundle b = new Bundle();
			b.PutInt(ApplicationPathParameter, (int)path);
			return new EvviToWebViewFragment() { Arguments = b };
		}

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			BuildViewModel();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			isInternetAvailableListener.Unsubscribe();
			progressListener.Unsubscribe();
			isCallingServerListener.Unsubscribe();
			viewModel.Dispose();
		}

		void BuildViewModel()
		{
			var urlFactory = Bootstrapper.Resolve<IUrlFactory>();
			var isInternetAccessibleMonitor = Bootstrapper.Resolve<IInternetConnectionStatusMonitor>();

			// GetInt returns 0 when the key is absent, so the fragment must be created through
			// newInstance.
			var path = (ApplicationPath)Arguments.GetInt(ApplicationPathParameter);
			viewModel = new WebViewViewModel(path, urlFactory, isInternetAccessibleMonitor);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate(Resource.Layout.WebViewFragment, container, false);

			BindUIControls(view);
			StartListeningToViewModel();
			ConfigureWebView(webview);

			// The listeners are attached before Initialise so that property changes it makes reach
			// the views. Initialise runs before LoadUrl reads the Url.
			viewModel.Initialise();
			webview.LoadUrl(viewModel.Url);

			return view;
		}

		void BindUIControls(View view)
		{
			progressBar = view.FindViewById<ProgressBar>(Resource.Id.progressBar);
			internetStatusProgressBar = view.FindViewById<ProgressBar>(Resource.Id.internetStatusProgressBar);
			internetStatusProgressBar.IndeterminateDrawable
									 .SetColorFilter(Resources.GetColor(Resource.Color.gold), PorterDuff.Mode.SrcIn);
         
			webview = view.FindViewById<WebView>(Resource.Id.webview);
			webviewSpinnerLayout = view.FindViewById<RelativeLayout>(Resource.Id.webviewSpinnerLayout);
		}
        
		void StartListeningToViewModel()
		{
			// OnCreateView can run again on the same fragment, so listeners bound to the old views
			// are removed before new ones are added.
			progressListener?.Unsubscribe();
			isCallingServerListener?.Unsubscribe();
			isInternetAvailableListener?.Unsubscribe();
			progressListener = viewModel.AddPropertyListener(() => viewModel.Progress, progress => 
			{
				progressBar.Progress = progress;
			});

			isCallingServerListener = viewModel.AddPropertyListener(() => viewModel.IsCallingServer, isCallingServer =>
			{
				progressBar.Visibility = isCallingServer ? ViewStates.Visible : ViewStates.Gone;
			});

			isInternetAvailableListener = viewModel.AddPropertyListener(() => viewModel.IsInternetAvailable, isInternetAvailable =>
			{
				// The spinner and the WebView always have opposite visibility.
				webviewSpinnerLayout.Visibility = isInternetAvailable ? ViewStates.Gone : ViewStates.Visible;
				webview.Visibility = isInternetAvailable ? ViewStates.Visible : ViewStates.Gone;
			});
		}

		void ConfigureWebView(WebView webview)
		{
			webview.Settings.JavaScriptEnabled = true;
			webview.Settings.SetGeolocationEnabled(true);
			webview.Settings.DomStorageEnabled = true;

			// The chrome client writes load progress into the model, and the progress listener
			// then moves the bar.
			var client = new EvviToWebChromeClient(viewModel);
			webview.SetWebChromeClient(client);
            
			// Passing true also deletes cached disk files, so the page is fetched fresh.
			webview.ClearCache(true);
		}        
	}
}
