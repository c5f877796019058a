/*
 * Passes page load progress into the web view model and answers geolocation prompts. Location is
 * granted only to pages with the same scheme, host and port as the model's Url.
 */
using System;
using Android.Webkit;

namespace EvviTo.Android
{
	public class EvviToWebChromeClient : WebChromeClient
    {
		EvviTo.Shared.WebViewViewModel viewModel;

		public EvviToWebChromeClient(EvviTo.Shared.WebViewViewModel viewModel)
		{
			this.viewModel = viewModel;
		}

		public override void OnProgressChanged(WebView view, int newProgress)
		{
			viewModel.Progress = newProgress;
		}
                     
		public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
		{
			// The false third argument stops Android from retaining the decision, so the origin is
			// asked again next time.
			callback.Invoke(origin, IsApplicationOrigin(origin), false);
		}

		bool IsApplicationOrigin(string origin)
		{
			Uri originUri;
			Uri applicationUri;
			// If either the origin or the model's Url does not parse as an absolute URI, access is
			// denied.
			if (!Uri.TryCreate(origin, UriKind.Absolute, out originUri) ||
				!Uri.TryCreate(viewModel.Url, UriKind.Absolute, out applicationUri))
			{
				return false;
			}

			return Uri.Compare(originUri, applicationUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0;
		}
	}
}
