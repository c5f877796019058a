// Stand-in for Mono.Android's Android.Webkit. A renderer is not rebuilt: the web view keeps the URL it is
// asked to load and reports the load finished (progress 100) to its chrome client on the main looper.
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Webkit
{
	public class WebView : View
	{
		WebChromeClient chromeClient;

		public WebView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public WebSettings Settings { get; } = new WebSettings();

		public string Url { get; private set; }

		public void SetWebChromeClient(WebChromeClient client)
		{
			chromeClient = client;
		}

		/// <summary>
		/// Android's WebView empties its resource cache here; this stub does nothing.
		/// </summary>
		public void ClearCache(bool includeDiskFiles)
		{
		}

		public void LoadUrl(string url)
		{
			Url = url;
			Looper.MainLooper.Post(() => chromeClient?.OnProgressChanged(this, 100));
		}
	}

	public class WebSettings : Java.Lang.Object
	{
		public bool JavaScriptEnabled { get; set; }

		public bool DomStorageEnabled { get; set; }

		public void SetGeolocationEnabled(bool flag)
		{
		}
	}

	public class WebChromeClient : Java.Lang.Object
	{
		public virtual void OnProgressChanged(WebView view, int newProgress)
		{
		}

		public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
		{
		}
	}

	public class GeolocationPermissions : Java.Lang.Object
	{
		public interface ICallback
		{
			void Invoke(string origin, bool allow, bool retain);
		}
	}
}
