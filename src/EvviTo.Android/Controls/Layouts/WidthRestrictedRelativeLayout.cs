/*
 * A RelativeLayout whose measured width is capped at 1000 pixels, while the mode and the height
 * spec pass through unchanged.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;

namespace EvviTo.Android.Controls.Layouts
{
	public class WidthRestrictedRelativeLayout : RelativeLayout
	{
		private readonly int MaxLayoutWidth = 1000;
		public WidthRestrictedRelativeLayout(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {}
		public WidthRestrictedRelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) {}
		public WidthRestrictedRelativeLayout(Context context) : base(context) {}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			var specWidthSize = MeasureSpec.GetSize (widthMeasureSpec);
			var specMode = MeasureSpec.GetMode(widthMeasureSpec);
			// Worked example: a 1440-pixel spec becomes 1000, while an 800-pixel spec stays 800.
			specWidthSize = specWidthSize > MaxLayoutWidth ? MaxLayoutWidth : specWidthSize;
			var measureWidth = MeasureSpec.MakeMeasureSpec (specWidthSize, specMode);

			base.OnMeasure (measureWidth, heightMeasureSpec);
		}
	}
}
