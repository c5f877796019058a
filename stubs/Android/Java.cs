// Stand-in for Mono.Android's Java.Lang and Java.Util types that the app uses.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IDisposable
	{
		public Object()
		{
		}

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
		}

		/// <summary>
		/// Empty here; in Xamarin, Dispose releases the Java peer object.
		/// </summary>
		public virtual void Dispose()
		{
		}
	}
}

namespace Java.Util
{
	public sealed class UUID : Java.Lang.Object, IComparable<UUID>
	{
		readonly Guid value;

		UUID(Guid value)
		{
			this.value = value;
		}

		public static UUID FromString(string name)
		{
			return new UUID(Guid.Parse(name));
		}

		public int CompareTo(UUID other)
		{
			return value.CompareTo(other.value);
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}
}

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer, TransferLocalRef, TransferGlobalRef }

	/// <summary>Names the app's generated Resource class, as Xamarin's build does.</summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class ResourceDesignerAttribute : Attribute
	{
		public ResourceDesignerAttribute(string fullName)
		{
			FullName = fullName;
		}

		public string FullName { get; }

		public bool IsApplication { get; set; }
	}
}
