// Stand-in for the support library's RecyclerView: on SetAdapter and each change notice it rebuilds its rows,
// one view holder a row, bound at its position.
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
	public class RecyclerView : ViewGroup
	{
		Adapter adapter;

		public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		/// <summary>
		/// Ignored here, like item decorations: rows are kept only as a list in adapter order.
		/// </summary>
		public void SetLayoutManager(LayoutManager layout)
		{
		}

		public void AddItemDecoration(ItemDecoration decoration)
		{
		}

		public void SetAdapter(Adapter adapter)
		{
			this.adapter = adapter;
			adapter.Recycler = this;
			Rebuild();
		}

		void Rebuild()
		{
			RemoveAllViews();
			for (var position = 0; position < adapter.ItemCount; position++)
			{
				// The view type is always 0 and each row gets a new holder; the real RecyclerView
				// asks GetItemViewType and reuses holders.
				var holder = adapter.OnCreateViewHolder(this, 0);
				holder.LayoutPosition = position;
				holder.AdapterPosition = position;
				adapter.OnBindViewHolder(holder, position);
				AddView(holder.ItemView);
			}
		}

		public abstract class Adapter : Java.Lang.Object
		{
			internal RecyclerView Recycler { get; set; }

			public abstract int ItemCount { get; }

			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

			public abstract void OnBindViewHolder(ViewHolder holder, int position);

			public void NotifyDataSetChanged()
			{
				Recycler?.Rebuild();
			}

			public void NotifyItemRangeChanged(int positionStart, int itemCount)
			{
				Recycler?.Rebuild();
			}
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			protected ViewHolder(View itemView)
			{
				ItemView = itemView;
			}

			public View ItemView { get; }

			public int LayoutPosition { get; internal set; }

			public int AdapterPosition { get; internal set; }
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
		}

		public abstract class ItemDecoration : Java.Lang.Object
		{
			public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
			{
			}
		}

		public class State : Java.Lang.Object
		{
		}
	}

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public LinearLayoutManager(Context context)
		{
		}
	}
}
