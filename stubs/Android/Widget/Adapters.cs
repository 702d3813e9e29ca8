// Stands in for Android (Mono.Android / AndroidX / Material): Android.Widget BaseAdapter and the adapter views (ListView, GridView, Spinner) that build their item views from the adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        int ViewTypeCount { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        int GetItemViewType(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
        bool IsEnabled(int position);
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public virtual bool IsEnabled(int position) => true;
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Add(observer); }
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Remove(observer); }
        public virtual void NotifyDataSetChanged() { foreach (var o in Observers()) o.OnChanged(); }
        private List<DataSetObserver> Observers() { lock (_observers) return _observers.ToList(); }
    }

    /// <summary>Adapter views keep one child view per adapter item, rebuilt (on the UI queue) whenever the data changes.</summary>
    public abstract class AdapterView : ViewGroup
    {
        private int _selected = -1;
        private bool _pending, _shown;
        private DataSetObserver _observer;

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract IAdapter RawAdapter { get; }
        public int Count => RawAdapter?.Count ?? 0;
        public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter == null || position < 0 || position >= Count ? null : RawAdapter.GetItem(position);
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => Count - 1;
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public int SelectedItemPosition => _selected;
        public Java.Lang.Object SelectedItem => GetItemAtPosition(_selected);
        protected DataSetObserver AdapterObserver => _observer ??= new Observer(this);
        public View ItemViewAt(int position) => this is AbsSpinner ? (position == _selected ? GetChildAt(0) : null) : GetChildAt(position);

        public virtual void SetSelection(int position)
        {
            if (position < 0 || position >= Count || _selected == position) return;
            _selected = position;
            if (this is AbsSpinner) Populate();
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, ItemViewAt(position), position, RawAdapter.GetItemId(position)));
        }

        /// <summary>Acts as a tap on the item: the ItemClick handlers run.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            if (ItemClick == null) return false;
            ItemClick(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        /// <summary>Rebuilds the item views now (a spinner shows only its selected item, the first once items arrive).</summary>
        public void Populate()
        {
            _pending = false;
            _shown |= IsAttachedToWindow;
            RemoveAllViews();
            var adapter = RawAdapter;
            if (adapter == null || adapter.Count == 0) return;
            if (this is AbsSpinner)
            {
                if (_selected < 0 || _selected >= adapter.Count) { _selected = -1; SetSelection(0); }
                else AddView(adapter.GetView(_selected, null, this));
                return;
            }
            for (var i = 0; i < adapter.Count; i++) AddView(adapter.GetView(i, null, this));
        }

        protected void RequestPopulate()
        {
            if (_pending) return;
            _pending = true;
            // Android lays out only views on screen: a list taken off it builds its items when it is shown again.
            Post(() => { if (_pending && (IsAttachedToWindow || !_shown)) Populate(); });
        }

        protected internal override void DispatchAttached()
        {
            base.DispatchAttached();
            if (!_pending) return;
            _pending = false;
            RequestPopulate();
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly AdapterView _view;
            public Observer(AdapterView view) { _view = view; }
            public override void OnChanged() => _view.RequestPopulate();
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        private T _adapter;

        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override IAdapter RawAdapter => _adapter;

        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(AdapterObserver);
                _adapter = value;
                value?.RegisterDataSetObserver(AdapterObserver);
                RequestPopulate();
            }
        }
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        /// <summary>Reports a scroll that puts <paramref name="first"/> at the top, as a fling would.</summary>
        public void ReportScroll(int first)
        {
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Fling));
            Scroll?.Invoke(this, new ScrollEventArgs(this, first, Count - first, Count));
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
        }

        public class ScrollEventArgs : EventArgs
        {
            public ScrollEventArgs(AbsListView view, int first, int visible, int total) { View = view; FirstVisibleItem = first; VisibleItemCount = visible; TotalItemCount = total; }
            public AbsListView View { get; }
            public int FirstVisibleItem { get; }
            public int VisibleItemCount { get; }
            public int TotalItemCount { get; }
        }

        public class ScrollStateChangedEventArgs : EventArgs
        {
            public ScrollStateChangedEventArgs(AbsListView view, ScrollState state) { View = view; ScrollState = state; }
            public AbsListView View { get; }
            public ScrollState ScrollState { get; }
        }
    }

    public class ListView : AbsListView
    {
        public ListView(Context context) : base(context, null) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class GridView : AbsListView
    {
        public GridView(Context context) : base(context, null) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (int.TryParse(attrs?.GetAttributeValue(XmlAttributeSet.AndroidNamespace, "numColumns"), out var n)) NumColumns = n;
        }
        public int NumColumns { get; set; } = -1;
        protected GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>True while its drop-down is open (a click opens it, picking an item closes it).</summary>
        public bool IsDropDownShowing { get; private set; }
        public override bool PerformClick() { IsDropDownShowing = true; base.PerformClick(); return true; }
        public override void SetSelection(int position) { IsDropDownShowing = false; base.SetSelection(position); }
    }
}

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        public virtual void OnChanged() { }
    }
}
