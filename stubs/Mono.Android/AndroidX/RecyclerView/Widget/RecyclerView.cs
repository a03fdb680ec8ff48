// Stand-in for AndroidX.RecyclerView (Android host): RecyclerView lays out every item of its adapter: for each
// position it gets a holder of the item's view type (reusing a recycled one, else OnCreateViewHolder), binds it
// (OnBindViewHolder), asks the decorations for offsets and adds the item view as a child. Layout runs on the main
// looper after the adapter changes, as a layout pass would.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int NoPosition = -1;

        private readonly List<ItemDecoration> _decorations = new List<ItemDecoration>();
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly Dictionary<int, Stack<ViewHolder>> _pool = new Dictionary<int, Stack<ViewHolder>>();
        private readonly Observer _observer;
        private Adapter _adapter;
        private LayoutManager _layout;
        private bool _layoutRequested;
        private bool _inLayout;

        public RecyclerView(Context context) : this(context, null)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            _observer = new Observer(this);
            var manager = AppAttr(attrs, "layoutManager");
            if (manager != null)
            {
                var type = Android.Runtime.RegisterAttribute.FindType(manager.Contains('.') ? manager : "AndroidX.RecyclerView.Widget." + manager);
                if (type != null)
                    SetLayoutManager((LayoutManager)Activator.CreateInstance(type, context));
            }
        }

        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _observer = new Observer(this);
        }

        public virtual Adapter GetAdapter() => _adapter;

        /// <summary>Sets the adapter: the old holders are recycled and the new items laid out.</summary>
        public virtual void SetAdapter(Adapter adapter)
        {
            if (_adapter == adapter)
                return;
            if (_adapter != null)
            {
                _adapter.UnregisterAdapterDataObserver(_observer);
                RecycleAll();
                _pool.Clear();
                _adapter.OnDetachedFromRecyclerView(this);
            }

            _adapter = adapter;
            if (adapter != null)
            {
                adapter.RegisterAdapterDataObserver(_observer);
                adapter.OnAttachedToRecyclerView(this);
            }

            RequestLayout();
        }

        public LayoutManager GetLayoutManager() => _layout;

        public virtual void SetLayoutManager(LayoutManager layout)
        {
            _layout = layout;
            if (layout != null)
                layout.RecyclerView = this;
            RequestLayout();
        }

        public bool HasFixedSize { get; set; }

        public void SetHasFixedSize(bool hasFixedSize) => HasFixedSize = hasFixedSize;

        public int ItemDecorationCount => _decorations.Count;

        public void AddItemDecoration(ItemDecoration decor)
        {
            _decorations.Add(decor);
            RequestLayout();
        }

        public void RemoveItemDecoration(ItemDecoration decor)
        {
            _decorations.Remove(decor);
            RequestLayout();
        }

        public ViewHolder GetChildViewHolder(View child) => _holders.FirstOrDefault(h => h.ItemView == child);

        public int GetChildLayoutPosition(View child) => GetChildViewHolder(child)?.LayoutPosition ?? NoPosition;

        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;

        public ViewHolder FindViewHolderForAdapterPosition(int position) => _holders.FirstOrDefault(h => h.AdapterPosition == position);

        public ViewHolder FindViewHolderForLayoutPosition(int position) => FindViewHolderForAdapterPosition(position);

        /// <summary>
        /// Only records the position and moves nothing, unlike AndroidX, which scrolls the list so
        /// that item is shown; SmoothScrollToPosition below does the same.
        /// </summary>
        public void ScrollToPosition(int position) => ScrolledTo = position;

        public void SmoothScrollToPosition(int position) => ScrolledTo = position;

        /// <summary>The position last scrolled to (nothing scrolls here).</summary>
        public int ScrolledTo { get; private set; }

        /// <summary>Asks for a layout pass (it runs on the main looper).</summary>
        public override void RequestLayout()
        {
            if (_layoutRequested || _inLayout || _observer == null)
                return;
            _layoutRequested = true;
            if (Looper.MainLooper == null)
            {
                _layoutRequested = false;
                LayoutChildren();
                return;
            }

            new Handler(Looper.MainLooper).Post(() =>
            {
                _layoutRequested = false;
                LayoutChildren();
            });
        }

        /// <summary>Lays out now: every adapter item gets a bound holder whose view is a child (in position order).</summary>
        public void LayoutChildren()
        {
            _layoutRequested = false;
            _inLayout = true;
            try
            {
                Layout();
            }
            finally
            {
                _inLayout = false;
            }
        }

        private void Layout()
        {
            RecycleAll();
            if (_adapter == null)
                return;
            var count = _adapter.ItemCount;
            var state = new State(count);
            // Every adapter position gets a bound holder and a child view on each pass, however
            // many would fit, unlike AndroidX, which creates and binds only the items inside the
            // visible area.
            for (var position = 0; position < count; position++)
            {
                var viewType = _adapter.GetItemViewType(position);
                ViewHolder holder = null;
                if (_pool.TryGetValue(viewType, out var stack) && stack.Count > 0)
                    holder = stack.Pop();
                holder ??= _adapter.CreateViewHolder(this, viewType);
                holder.Position = position;
                holder.ItemViewType = viewType;
                holder.Owner = this;
                _adapter.BindViewHolder(holder, position);
                _holders.Add(holder);
                if (holder.ItemView.Parent is ViewGroup parent)
                    parent.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
                _adapter.OnViewAttachedToWindow(holder);
                // The decoration offsets are collected but never applied to the child, and OnDraw
                // and OnDrawOver are never called, unlike AndroidX, which insets each item by its
                // offsets and draws the decorations; the span-size lookup just after is also
                // called with its result unused.
                var offsets = new Rect();
                foreach (var decoration in _decorations)
                    decoration.GetItemOffsets(offsets, holder.ItemView, this, state);
                (_layout as GridLayoutManager)?.Lookup?.GetSpanSize(position);
            }
        }

        private void RecycleAll()
        {
            foreach (var holder in _holders)
            {
                _adapter?.OnViewDetachedFromWindow(holder);
                RemoveView(holder.ItemView);
                _adapter?.OnViewRecycled(holder);
                holder.Position = NoPosition;
                // A holder goes into the pool even when IsRecyclable is false, and a pool has no
                // size limit, unlike AndroidX, which keeps unrecyclable holders out and, by
                // default, pools at most five per view type.
                if (!_pool.TryGetValue(holder.ItemViewType, out var stack))
                    _pool[holder.ItemViewType] = stack = new Stack<ViewHolder>();
                stack.Push(holder);
            }

            _holders.Clear();
        }

        private sealed class Observer : AdapterDataObserver
        {
            private readonly RecyclerView _owner;

            public Observer(RecyclerView owner)
            {
                _owner = owner;
            }

            public override void OnChanged() => _owner.RequestLayout();

            public override void OnItemRangeChanged(int positionStart, int itemCount) => _owner.RequestLayout();

            public override void OnItemRangeInserted(int positionStart, int itemCount) => _owner.RequestLayout();

            public override void OnItemRangeRemoved(int positionStart, int itemCount) => _owner.RequestLayout();

            public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) => _owner.RequestLayout();
        }

        public abstract class Adapter : Java.Lang.Object
        {
            private readonly List<AdapterDataObserver> _observers = new List<AdapterDataObserver>();

            protected Adapter()
            {
            }

            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public abstract int ItemCount { get; }

            public bool HasStableIds { get; set; }

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);

            public virtual int GetItemViewType(int position) => 0;

            public virtual long GetItemId(int position) => NoPosition;

            public virtual void OnViewRecycled(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnViewDetachedFromWindow(Java.Lang.Object holder)
            {
            }

            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
            {
            }

            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView)
            {
            }

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                if (holder?.ItemView.Parent != null)
                    throw new Java.Lang.IllegalStateException("ViewHolder views must not be attached when created.");
                return holder ?? throw new Java.Lang.IllegalStateException("OnCreateViewHolder returned null");
            }

            public void BindViewHolder(ViewHolder holder, int position) => OnBindViewHolder(holder, position, new List<Java.Lang.Object>());

            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Add(observer);

            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => _observers.Remove(observer);

            public void NotifyDataSetChanged() => Each(o => o.OnChanged());

            public void NotifyItemChanged(int position) => Each(o => o.OnItemRangeChanged(position, 1));

            /// <summary>
            /// The payload is dropped, and BindViewHolder always passes an empty payload list,
            /// unlike AndroidX, which hands the payloads on to OnBindViewHolder.
            /// </summary>
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Each(o => o.OnItemRangeChanged(position, 1));

            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(o => o.OnItemRangeChanged(positionStart, itemCount));

            public void NotifyItemInserted(int position) => Each(o => o.OnItemRangeInserted(position, 1));

            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Each(o => o.OnItemRangeInserted(positionStart, itemCount));

            public void NotifyItemRemoved(int position) => Each(o => o.OnItemRangeRemoved(position, 1));

            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Each(o => o.OnItemRangeRemoved(positionStart, itemCount));

            public void NotifyItemMoved(int fromPosition, int toPosition) => Each(o => o.OnItemRangeMoved(fromPosition, toPosition, 1));

            private void Each(Action<AdapterDataObserver> call)
            {
                foreach (var o in _observers.ToArray())
                    call(o);
            }
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged()
            {
            }

            public virtual void OnItemRangeChanged(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeInserted(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeRemoved(int positionStart, int itemCount)
            {
            }

            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount)
            {
            }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView)
            {
                ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
            }

            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            public View ItemView { get; }

            internal int Position { get; set; } = NoPosition;

            internal RecyclerView Owner { get; set; }

            public int AdapterPosition => Position;

            public int BindingAdapterPosition => Position;

            public int AbsoluteAdapterPosition => Position;

            public int LayoutPosition => Position;

            public int ItemViewType { get; internal set; }

            public long ItemId => Owner?.GetAdapter()?.GetItemId(Position) ?? NoPosition;

            public bool IsRecyclable { get; set; } = true;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView { get; set; }

            public int ChildCount => RecyclerView?.ChildCount ?? 0;

            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);

            public virtual void ScrollToPosition(int position) => RecyclerView?.ScrollToPosition(position);
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
            {
            }

            public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
            {
            }

            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
            {
            }
        }

        public class State : Java.Lang.Object
        {
            internal State(int itemCount)
            {
                ItemCount = itemCount;
            }

            public int ItemCount { get; }
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false)
        {
        }

        public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
        {
            // Orientation, ReverseLayout and StackFromEnd are only stored in this stub, and the
            // children stay in position order either way, unlike AndroidX, which uses them to
            // place the items.
            Orientation = orientation;
            ReverseLayout = reverseLayout;
        }

        public int Orientation { get; set; }

        public bool ReverseLayout { get; set; }

        public bool StackFromEnd { get; set; }

        /// <summary>
        /// Every laid-out item counts as visible in this stub, so this gives 0 and the next gives
        /// ChildCount minus 1, unlike AndroidX, which depends on the scroll position and the size
        /// of the view.
        /// </summary>
        public int FindFirstVisibleItemPosition() => RecyclerView?.ChildCount > 0 ? 0 : RecyclerView.NoPosition;

        public int FindLastVisibleItemPosition() => (RecyclerView?.ChildCount ?? 0) - 1;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context)
        {
            SpanCount = spanCount;
        }

        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout)
        {
            SpanCount = spanCount;
        }

        public int SpanCount { get; set; }

        internal SpanSizeLookup Lookup { get; private set; }

        public void SetSpanSizeLookup(SpanSizeLookup spanSizeLookup) => Lookup = spanSizeLookup;

        public SpanSizeLookup GetSpanSizeLookup() => Lookup;

        public abstract class SpanSizeLookup : Java.Lang.Object
        {
            public abstract int GetSpanSize(int position);
        }
    }
}
