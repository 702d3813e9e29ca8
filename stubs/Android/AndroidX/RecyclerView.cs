// Stands in for Android (Mono.Android / AndroidX / Material): AndroidX.RecyclerView.Widget RecyclerView (one child per item, rebuilt on the UI queue when data changes), Adapter, ViewHolder, layout managers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateSettling = 2;
        public const int NoPosition = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;

        private Adapter _adapter;
        private LayoutManager _layout;
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();
        private readonly Observer _observer;
        private bool _pending;

        public RecyclerView(Context context) : this(context, null) { }
        public RecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { _observer = new Observer(this); }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new Observer(this); }

        public virtual Adapter GetAdapter() => _adapter;

        public virtual void SetAdapter(Adapter adapter)
        {
            _adapter?.Observers.Remove(_observer);
            _adapter = adapter;
            adapter?.Observers.Add(_observer);
            RequestPopulate();
        }

        public LayoutManager GetLayoutManager() => _layout;
        public virtual void SetLayoutManager(LayoutManager layout) { _layout = layout; if (layout != null) layout.RecyclerView = this; }
        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);
        public event EventHandler<ScrollChangeEventArgs> ScrollChange;
        public int ScrollState { get; private set; }
        public int ItemCount => _adapter?.ItemCount ?? 0;

        public void ScrollToPosition(int position) => ReportScroll(position);
        /// <summary>
        /// Jumps at once through the same path as ScrollToPosition, where AndroidX animates a
        /// smooth scroll.
        /// </summary>
        public void SmoothScrollToPosition(int position) => ReportScroll(position);

        /// <summary>Reports a scroll that brings <paramref name="first"/> to the top, as a fling would.</summary>
        public void ReportScroll(int first)
        {
            if (_layout != null) _layout.FirstVisible = Math.Max(0, Math.Min(first, ItemCount - 1));
            SetScrollState(ScrollStateSettling);
            // Listeners get the target item position as dy, where AndroidX passes the distance
            // scrolled in pixels.
            foreach (var l in _scrollListeners.ToList()) l.OnScrolled(this, 0, first);
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(0, first));
            SetScrollState(ScrollStateIdle);
        }

        private void SetScrollState(int state)
        {
            ScrollState = state;
            foreach (var l in _scrollListeners.ToList()) l.OnScrollStateChanged(this, state);
        }

        private void RequestPopulate()
        {
            if (_pending) return;
            _pending = true;
            Post(() => { if (_pending) Populate(); });
        }

        /// <summary>Creates and binds a view holder for every item now.</summary>
        public void Populate()
        {
            _pending = false;
            foreach (var h in _holders) h.Position = NoPosition;
            _holders.Clear();
            RemoveAllViews();
            if (_adapter == null) return;
            // Every item gets its own new holder and child view on each populate, and nothing is
            // recycled, where AndroidX binds only the items that fit on screen and reuses holders.
            for (var i = 0; i < _adapter.ItemCount; i++)
            {
                var holder = _adapter.CreateViewHolder(this, _adapter.GetItemViewType(i));
                holder.Position = i;
                holder.Owner = this;
                _adapter.OnBindViewHolder(holder, i, new List<Java.Lang.Object>());
                _holders.Add(holder);
                (holder.ItemView.Parent as ViewGroup)?.RemoveView(holder.ItemView);
                AddView(holder.ItemView);
                _adapter.OnViewAttachedToWindow(holder);
            }
        }

        private sealed class Observer : AdapterDataObserver
        {
            private readonly RecyclerView _view;
            public Observer(RecyclerView view) { _view = view; }
            public override void OnChanged() => _view.RequestPopulate();
        }

        public class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(int dx, int dy) { Dx = dx; Dy = dy; }
            public int Dx { get; }
            public int Dy { get; }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal readonly List<AdapterDataObserver> Observers = new List<AdapterDataObserver>();
            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoPosition;
            public bool HasStableIds { get; set; }
            public virtual void OnViewAttachedToWindow(Java.Lang.Object holder) { }

            public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
            {
                var holder = OnCreateViewHolder(parent, viewType);
                holder.ItemViewType = viewType;
                return holder;
            }

            private void Changed() { foreach (var o in Observers.ToList()) o.OnChanged(); }
            public void NotifyDataSetChanged() => Changed();
            /// <summary>
            /// One changed item rebuilds the whole list here, as NotifyDataSetChanged does, and the
            /// payload is dropped, where AndroidX rebinds just that position with the payload.
            /// </summary>
            public void NotifyItemChanged(int position) => Changed();
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Changed();
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            public virtual void OnChanged() { }
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            internal int Position = NoPosition;
            internal RecyclerView Owner;
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new ArgumentException("itemView may not be null"); }
            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public View ItemView { get; }
            public int ItemViewType { get; internal set; }
            public long ItemId => Owner?.GetAdapter()?.GetItemId(Position) ?? NoPosition;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView RecyclerView;
            internal int FirstVisible;
            protected LayoutManager() { }
            public int ItemCount => RecyclerView?.ItemCount ?? 0;
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public virtual void ScrollToPosition(int position) => RecyclerView?.ReportScroll(position);
            public virtual bool CanScrollVertically() => true;
            public virtual bool CanScrollHorizontally() => false;
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public abstract class ItemDecoration : Java.Lang.Object { }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        /// <summary>All items are laid out, so the first visible one is where the last scroll left it.</summary>
        public int FindFirstVisibleItemPosition() => ItemCount == 0 ? RecyclerView.NoPosition : FirstVisible;
        public override bool CanScrollVertically() => Orientation == Vertical;
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }
        /// <summary>
        /// Only stored here, since nothing places items in spans as AndroidX does.
        /// </summary>
        public int SpanCount { get; set; }
    }

    public class DividerItemDecoration : RecyclerView.ItemDecoration
    {
        public DividerItemDecoration(Context context, int orientation) { }
        /// <summary>
        /// The drawable is ignored, where AndroidX draws it as the divider between items.
        /// </summary>
        public void SetDrawable(Android.Graphics.Drawables.Drawable drawable) { }
    }
}
