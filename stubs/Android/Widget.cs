// Stand-in for Mono.Android's Android.Widget and Android.Text: the widgets that the app's layouts hold.
using System;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Views;

namespace Android.Text
{
	/// <summary>
	/// This stub's args carry only the new text as a string; Mono.Android's TextChangedEventArgs
	/// also gives Start, BeforeCount and AfterCount.
	/// </summary>
	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text)
		{
			Text = text;
		}

		public string Text { get; }
	}
}

namespace Android.Widget
{
	public class TextView : View
	{
		string text = "";

		public TextView(Context context) : base(context)
		{
		}

		public TextView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public event EventHandler<TextChangedEventArgs> TextChanged;

		public string Hint { get; set; }

		public string Text
		{
			get { return text; }
			set
			{
				text = value ?? "";
				TextChanged?.Invoke(this, new TextChangedEventArgs(text));
			}
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context)
		{
		}

		public Button(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}
	}

	public class RadioButton : Button
	{
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Setting Checked raises no change event here, unlike Android's CompoundButton, which
		/// notifies its checked-change listener.
		/// </summary>
		public bool Checked { get; set; }

		public override bool PerformClick()
		{
			Checked = true;
			return base.PerformClick();
		}
	}

	public class ProgressBar : View
	{
		public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// The value is stored as given; Android's ProgressBar clamps it to its minimum and
		/// maximum.
		/// </summary>
		public int Progress { get; set; }

		public Android.Graphics.Drawables.Drawable IndeterminateDrawable { get; } = new Android.Graphics.Drawables.Drawable();
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context) : base(context)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public RelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}
	}
}
