// Stand-in for Mono.Android's Android.Graphics and Android.Util types that the app uses.
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Android.Graphics
{
	public struct Color
	{
		public byte A, R, G, B;

		public static Color ParseColor(string text)
		{
			// Hex only here; Android's ParseColor also takes names such as red.
			var argb = uint.Parse(text.TrimStart('#'), NumberStyles.HexNumber);
			if (text.Length == 7)
			{
				argb |= 0xFF000000;
			}
			return new Color { A = (byte)(argb >> 24), R = (byte)(argb >> 16), G = (byte)(argb >> 8), B = (byte)argb };
		}
	}

	public static class PorterDuff
	{
		public enum Mode { SrcIn }
	}

	public class Rect : Java.Lang.Object
	{
		public int Left, Top, Right, Bottom;
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		/// <summary>
		/// Does nothing here; on Android it tints the drawable.
		/// </summary>
		public void SetColorFilter(Android.Graphics.Color color, Android.Graphics.PorterDuff.Mode mode)
		{
		}
	}
}

namespace Android.Util
{
	public interface IAttributeSet
	{
		string GetAttributeValue(string namespaceUri, string name);
	}

	/// <summary>The attributes of a layout element.</summary>
	internal sealed class XmlAttributeSet : IAttributeSet
	{
		readonly XElement element;

		public XmlAttributeSet(XElement element)
		{
			this.element = element;
		}

		public string GetAttributeValue(string namespaceUri, string name)
		{
			return (string)element.Attribute(XName.Get(name, namespaceUri ?? ""));
		}
	}

	public class DisplayMetrics : Java.Lang.Object
	{
		public float Density { get; set; } = 1f;
	}

	public enum ComplexUnitType { Px = 0, Dip = 1 }

	public static class TypedValue
	{
		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			return unit == ComplexUnitType.Dip ? value * metrics.Density : value;
		}
	}
}
