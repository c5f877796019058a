/*
 * Base fragment that creates a view binder in OnCreate and disposes it in OnDestroy. Bindings that
 * subclasses make through ViewBinder are therefore detached when the fragment is destroyed.
 */
using Android.Runtime;
using Android.App;
using Android.OS;
using Android.Views;

namespace EvviTo.Android
{
	public abstract class EvviToFragment : Fragment
    {
		AndroidViewBinder viewBinder;

		/// <summary>
		/// This is null until OnCreate runs, so subclasses call base.OnCreate before binding.
		/// </summary>
		protected AndroidViewBinder ViewBinder { get { return viewBinder; } }

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			viewBinder = new AndroidViewBinder();
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			return base.OnCreateView(inflater, container, savedInstanceState);
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
			viewBinder.Dispose();
		}
	}
}
