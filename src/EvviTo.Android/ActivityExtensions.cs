/*
 * Converts a density-independent size to whole pixels for the activity's screen.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Util;

namespace EvviTo.Android
{
	public static class ActivityExtensions
	{
		public static int GetPixelsFromDp(this Activity activity, float Dp)
		{
			// Adding 0.5 before the int cast rounds to the nearest pixel, so 10.4 becomes 10 and
			// 10.6 becomes 11.
			int pixels = (int)(TypedValue.ApplyDimension(ComplexUnitType.Dip, Dp, activity.Resources.DisplayMetrics) + 0.5f);
			return pixels;
		}
	}
}
