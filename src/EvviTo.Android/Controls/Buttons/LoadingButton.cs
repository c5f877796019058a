/*
 * A button that hides itself while Loading is true and shows an optional progress bar in its
 * place. Both setters re-apply the state, so the order in which the bar and the flag are set
 * doesn't matter.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace EvviTo.Android.Controls.Buttons
{
	public class LoadingButton : Button
	{
		private bool loading;
		private ProgressBar activityProgressBar;

		public LoadingButton(Context context): base(context) {
			Initialize();
		}

		public LoadingButton(Context context, IAttributeSet attrs): base(context, attrs) {
			Initialize();
		}

		public LoadingButton (Context context, IAttributeSet attrs, int defStyle):  base(context, attrs, defStyle) {
			Initialize ();
		}

		public ProgressBar ActivityProgressBar {
			get {
				return activityProgressBar;
			}
			set {
				activityProgressBar = value;
				UpdateLoadingState();
			}
		}

		public bool Loading {
			get {
				return loading;
			}
			set {
				loading = value;
				UpdateLoadingState ();
			}
		}

		public virtual void Initialize() {
			UpdateLoadingState ();
		}

		/// <summary>
		/// The constructors run this before any bar is set, so only the button is updated then.
		/// Invisible, unlike Gone, keeps the button's layout space, so the bar can sit over the
		/// same area.
		/// </summary>
		private void UpdateLoadingState() {
			this.Visibility = Loading ? ViewStates.Invisible : ViewStates.Visible;
			if (ActivityProgressBar != null) {
				ActivityProgressBar.Visibility = Loading ? ViewStates.Visible : ViewStates.Invisible;
			}
		}
	}
}
