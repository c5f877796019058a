// Stand-in for Mono.Android's Android.Views: plain view objects holding what the app sets, layout inflation
// from the app's XML layouts, windows and options menus.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }

	public enum MeasureSpecMode { Unspecified = 0, AtMost = int.MinValue, Exactly = 1073741824 }

	public class View : Java.Lang.Object
	{
		internal const string AndroidNamespace = "http://schemas.android.com/apk/res/android";

		public View(Context context)
		{
			Context = context;
		}

		public View(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public View(Context context, IAttributeSet attrs, int defStyle) : this(context)
		{
			var id = attrs?.GetAttributeValue(AndroidNamespace, "id");
			if (id != null)
			{
				Id = AppResources.IdOf("Id", id.Substring(id.IndexOf('/') + 1));
			}
			var visibility = attrs?.GetAttributeValue(AndroidNamespace, "visibility");
			if (visibility != null)
			{
				Visibility = (ViewStates)Enum.Parse(typeof(ViewStates), visibility, true);
			}
		}

		public event EventHandler Click;

		public Context Context { get; }

		public int Id { get; set; }

		public ViewStates Visibility { get; set; }

		public bool Enabled { get; set; } = true;

		public string ContentDescription { get; set; }

		public ViewGroup Parent { get; internal set; }

		internal bool HasClickHandler
		{
			get { return Click != null; }
		}

		public virtual bool PerformClick()
		{
			if (Click == null)
			{
				return false;
			}
			Click(this, EventArgs.Empty);
			return true;
		}

		public View FindViewById(int id)
		{
			return Find(id);
		}

		public T FindViewById<T>(int id) where T : View
		{
			return (T)Find(id);
		}

		internal virtual View Find(int id)
		{
			return Id == id ? this : null;
		}

		/// <summary>
		/// Empty here, so no view gets a measured size; Android's default sets one from the measure
		/// specs.
		/// </summary>
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
		}

		public static class MeasureSpec
		{
			const int ModeMask = 3 << 30;

			public static int GetSize(int measureSpec)
			{
				return measureSpec & ~ModeMask;
			}

			public static MeasureSpecMode GetMode(int measureSpec)
			{
				return (MeasureSpecMode)(measureSpec & ModeMask);
			}

			public static int MakeMeasureSpec(int size, MeasureSpecMode mode)
			{
				return (size & ~ModeMask) | ((int)mode & ModeMask);
			}
		}
	}

	public class ViewGroup : View
	{
		readonly List<View> children = new List<View>();

		public ViewGroup(Context context) : base(context)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public ViewGroup(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public int ChildCount
		{
			get { return children.Count; }
		}

		public View GetChildAt(int index)
		{
			return children[index];
		}

		/// <summary>
		/// No parent check here; Android throws when the child already has a parent.
		/// </summary>
		public void AddView(View child)
		{
			child.Parent = this;
			children.Add(child);
		}

		public void RemoveAllViews()
		{
			children.ForEach(child => child.Parent = null);
			children.Clear();
		}

		internal override View Find(int id)
		{
			return base.Find(id) ?? children.Select(child => child.Find(id)).FirstOrDefault(found => found != null);
		}
	}

	public class LayoutInflater : Java.Lang.Object
	{
		static readonly string[] WidgetNamespaces = { "Android.Widget.", "Android.Views.", "Android.Webkit." };
		readonly Context context;

		LayoutInflater(Context context)
		{
			this.context = context;
		}

		public static LayoutInflater From(Context context)
		{
			return new LayoutInflater(context);
		}

		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var name = AppResources.NameOf("Layout", resource);
			var layout = XDocument.Load(Path.Combine(AppResources.Folder, "layout", name + ".xml"));
			var view = Build(layout.Root);
			if (root != null && attachToRoot)
			{
				root.AddView(view);
			}
			return view;
		}

		View Build(XElement element)
		{
			var attributes = new XmlAttributeSet(element);
			var view = (View)Activator.CreateInstance(WidgetType(element.Name.LocalName), context, attributes);
			var text = attributes.GetAttributeValue(View.AndroidNamespace, "text");
			var hint = attributes.GetAttributeValue(View.AndroidNamespace, "hint");
			if (view is Android.Widget.TextView textView)
			{
				textView.Hint = hint;
				if (text != null)
				{
					textView.Text = text;
				}
			}
			// Each child element is built as a view of its own class; Android's include and merge
			// tags get no special handling here.
			foreach (var child in element.Elements())
			{
				((ViewGroup)view).AddView(Build(child));
			}
			return view;
		}

		static Type WidgetType(string name)
		{
			var candidates = name.Contains('.') ? new[] { name } : WidgetNamespaces.Select(prefix => prefix + name).ToArray();
			var type = AppDomain.CurrentDomain.GetAssemblies()
				.SelectMany(assembly => candidates.Select(candidate => assembly.GetType(candidate, false, true)))
				.FirstOrDefault(found => found != null);
			if (type == null)
			{
				throw new InvalidOperationException("No view class for layout element " + name);
			}
			return type;
		}
	}

	public sealed class Window : Java.Lang.Object
	{
		internal Window(Context context)
		{
			DecorView = new Android.Widget.FrameLayout(context);
		}

		public Android.Widget.FrameLayout DecorView { get; }
	}

	public interface IMenuItem
	{
		int ItemId { get; }
	}

	public interface IMenu
	{
		IMenuItem Add(int groupId, int itemId, int order, string title);
	}

	internal sealed class Menu : IMenu
	{
		internal readonly List<MenuItem> Items = new List<MenuItem>();

		/// <summary>
		/// The groupId and order arguments are ignored, so items stay in the order they were added;
		/// Android sorts them by order.
		/// </summary>
		public IMenuItem Add(int groupId, int itemId, int order, string title)
		{
			var item = new MenuItem(itemId, title);
			Items.Add(item);
			return item;
		}

		internal sealed class MenuItem : IMenuItem
		{
			public MenuItem(int itemId, string title)
			{
				ItemId = itemId;
				Title = title;
			}

			public int ItemId { get; }

			public string Title { get; }
		}
	}
}
