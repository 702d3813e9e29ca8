// Stands in for Android (Mono.Android / AndroidX / Material): Android.Widget adapters (BaseAdapter, ArrayAdapter) and adapter views (ListView, GridView, Spinner) that build their item views from the adapter.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public interface IAdapter : IJavaObject
    {
        int Count { get; }
        bool HasStableIds { get; }
        bool IsEmpty { get; }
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
        bool AreAllItemsEnabled();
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
        public virtual bool HasStableIds => false;
        public virtual bool IsEmpty => Count == 0;
        public virtual int ViewTypeCount => 1;
        public virtual int GetItemViewType(int position) => 0;
        public virtual bool AreAllItemsEnabled() => true;
        public virtual bool IsEnabled(int position) => true;
        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);
        public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Add(observer); }
        public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Remove(observer); }
        public virtual void NotifyDataSetChanged() { foreach (var o in Observers()) o.OnChanged(); }
        private List<DataSetObserver> Observers() { lock (_observers) return _observers.ToList(); }
    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }
        protected BaseAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public abstract T this[int position] { get; }
        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object ?? new Java.Lang.String(this[position]?.ToString());
    }

    public class ArrayAdapter<T> : BaseAdapter<T>
    {
        private readonly List<T> _items;
        private readonly int _resource;
        private readonly int _fieldId;
        private int _dropDownResource;

        public ArrayAdapter(Context context, int resource) : this(context, resource, 0, new List<T>()) { }
        public ArrayAdapter(Context context, int resource, IList<T> objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, T[] objects) : this(context, resource, 0, objects) { }
        public ArrayAdapter(Context context, int resource, int textViewResourceId, IList<T> objects)
        {
            Context = context;
            _resource = _dropDownResource = resource;
            _fieldId = textViewResourceId;
            _items = new List<T>(objects ?? new T[0]);
        }

        public Context Context { get; }
        public override int Count => _items.Count;
        public override T this[int position] => _items[position];
        public override long GetItemId(int position) => position;
        public T GetItemAtPosition(int position) => _items[position];
        public int GetPosition(T item) => _items.IndexOf(item);
        public void Add(T item) { _items.Add(item); NotifyDataSetChanged(); }
        public void AddAll(ICollection<T> items) { _items.AddRange(items); NotifyDataSetChanged(); }
        public void Insert(T item, int index) { _items.Insert(index, item); NotifyDataSetChanged(); }
        public void Remove(T item) { _items.Remove(item); NotifyDataSetChanged(); }
        public void Clear() { _items.Clear(); NotifyDataSetChanged(); }
        public override View GetView(int position, View convertView, ViewGroup parent) => Make(position, convertView, parent, _resource);
        public override View GetDropDownView(int position, View convertView, ViewGroup parent) => Make(position, convertView, parent, _dropDownResource);

        private View Make(int position, View convertView, ViewGroup parent, int resource)
        {
            var view = convertView ?? LayoutInflater.From(Context).Inflate(resource, parent, false);
            var text = _fieldId == 0 ? view as TextView : view.FindViewById<TextView>(_fieldId);
            if (text != null) text.Text = _items[position]?.ToString();
            return view;
        }
    }

    public class ArrayAdapter : ArrayAdapter<Java.Lang.Object>
    {
        public ArrayAdapter(Context context, int resource) : base(context, resource) { }
        public ArrayAdapter(Context context, int resource, IList<Java.Lang.Object> objects) : base(context, resource, objects) { }
    }

    /// <summary>Adapter views: they keep one child view per adapter item, rebuilt (on the UI queue) whenever the data changes.</summary>
    public abstract class AdapterView : ViewGroup
    {
        public const int InvalidPosition = -1;
        public const long InvalidRowId = long.MinValue;
        private int _selected = InvalidPosition;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract IAdapter RawAdapter { get; }
        public int Count => RawAdapter?.Count ?? 0;
        public Java.Lang.Object GetItemAtPosition(int position) => RawAdapter == null || position < 0 || position >= Count ? null : RawAdapter.GetItem(position);
        public long GetItemIdAtPosition(int position) => RawAdapter == null || position < 0 || position >= Count ? InvalidRowId : RawAdapter.GetItemId(position);
        public int FirstVisiblePosition => 0;
        public int LastVisiblePosition => Count - 1;
        public View EmptyView { get; set; }
        public IOnItemClickListener OnItemClickListener { get; set; }
        public IOnItemLongClickListener OnItemLongClickListener { get; set; }
        public IOnItemSelectedListener OnItemSelectedListener { get; set; }
        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;
        public int SelectedItemPosition => _selected;
        public Java.Lang.Object SelectedItem => GetItemAtPosition(_selected);
        public View SelectedView => GetChildAt(ChildIndexOf(_selected));
        protected virtual int ChildIndexOf(int position) => position;

        public virtual void SetSelection(int position)
        {
            if (position < 0 || position >= Count) { if (_selected != InvalidPosition) { _selected = InvalidPosition; FireNothingSelected(); } return; }
            if (_selected == position) return;
            _selected = position;
            OnSelectionChanged();
            var view = SelectedView;
            OnItemSelectedListener?.OnItemSelected(this, view, position, GetItemIdAtPosition(position));
            ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, view, position, GetItemIdAtPosition(position)));
        }

        protected virtual void OnSelectionChanged() { }

        private void FireNothingSelected()
        {
            OnItemSelectedListener?.OnNothingSelected(this);
            NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }

        /// <summary>Acts as a tap on the item: the listener and the ItemClick handlers run.</summary>
        public virtual bool PerformItemClick(View view, int position, long id)
        {
            var handled = false;
            if (OnItemClickListener != null) { OnItemClickListener.OnItemClick(this, view, position, id); handled = true; }
            if (ItemClick != null) { ItemClick(this, new ItemClickEventArgs(this, view, position, id)); handled = true; }
            return handled;
        }

        public bool PerformItemLongClick(View view, int position, long id)
        {
            var handled = OnItemLongClickListener?.OnItemLongClick(this, view, position, id) ?? false;
            if (ItemLongClick != null) { var e = new ItemLongClickEventArgs(true, this, view, position, id); ItemLongClick(this, e); handled |= e.Handled; }
            return handled;
        }

        // ---- item views ----
        private bool _pending;
        private DataSetObserver _observer;
        protected DataSetObserver AdapterObserver => _observer ??= new Observer(this);
        public View ItemViewAt(int position) => GetChildAt(ChildIndexOf(position));

        /// <summary>Rebuilds the item views now.</summary>
        public virtual void Populate()
        {
            _pending = false;
            RemoveAllViews();
            var adapter = RawAdapter;
            if (adapter == null) return;
            for (var i = 0; i < adapter.Count; i++)
            {
                var v = MakeItemView(adapter, i);
                if (v != null) AddView(v);
            }
            if (EmptyView != null) EmptyView.Visibility = adapter.Count == 0 ? ViewStates.Visible : ViewStates.Gone;
        }

        protected virtual View MakeItemView(IAdapter adapter, int position) => adapter.GetView(position, null, this);

        protected void RequestPopulate()
        {
            if (_pending) return;
            _pending = true;
            Post(() => { if (_pending) Populate(); });
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly AdapterView _view;
            public Observer(AdapterView view) { _view = view; }
            public override void OnChanged() => _view.RequestPopulate();
            public override void OnInvalidated() => _view.RequestPopulate();
        }

        public interface IOnItemClickListener : IJavaObject { void OnItemClick(AdapterView parent, View view, int position, long id); }
        public interface IOnItemLongClickListener : IJavaObject { bool OnItemLongClick(AdapterView parent, View view, int position, long id); }
        public interface IOnItemSelectedListener : IJavaObject
        {
            void OnItemSelected(AdapterView parent, View view, int position, long id);
            void OnNothingSelected(AdapterView parent);
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id) { Parent = parent; View = view; Position = position; Id = id; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : ItemClickEventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { Handled = handled; }
            public bool Handled { get; set; }
        }

        public class ItemSelectedEventArgs : ItemClickEventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id) : base(parent, view, position, id) { }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }
            public AdapterView Parent { get; }
        }
    }

    public abstract class AdapterView<T> : AdapterView where T : class, IAdapter
    {
        private T _adapter;
        private DataSetObserver _registered;

        protected AdapterView(Context context) : base(context) { }
        protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AdapterView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AdapterView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected override IAdapter RawAdapter => _adapter;

        public virtual T Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null && _registered != null) _adapter.UnregisterDataSetObserver(_registered);
                _adapter = value;
                if (value != null) value.RegisterDataSetObserver(_registered = AdapterObserver);
                RequestPopulate();
            }
        }
    }

    public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }
    public enum ChoiceMode { None = 0, Single = 1 }

    public abstract class AbsListView : AdapterView<IListAdapter>
    {
        private readonly HashSet<int> _checked = new HashSet<int>();
        private IOnScrollListener _scrollListener;

        protected AbsListView(Context context) : base(context) { }
        protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ChoiceMode ChoiceMode { get; set; }
        public bool IsItemChecked(int position) => _checked.Contains(position);
        public void SetItemChecked(int position, bool value)
        {
            if (ChoiceMode == ChoiceMode.Single && value) _checked.Clear();
            if (value) _checked.Add(position); else _checked.Remove(position);
            if (ItemViewAt(position) is ICheckable c) c.Checked = value;
        }
        public Drawable Selector { get; set; }
        public event EventHandler<ScrollEventArgs> Scroll;
        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public void SmoothScrollToPosition(int position) => ReportScroll(position);

        /// <summary>Reports a scroll that puts <paramref name="first"/> at the top, as a fling would.</summary>
        public void ReportScroll(int first)
        {
            _scrollListener?.OnScrollStateChanged(this, ScrollState.Fling);
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Fling));
            _scrollListener?.OnScroll(this, first, Count - first, Count);
            Scroll?.Invoke(this, new ScrollEventArgs(this, first, Count - first, Count));
            _scrollListener?.OnScrollStateChanged(this, ScrollState.Idle);
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(this, ScrollState.Idle));
        }

        public override bool PerformItemClick(View view, int position, long id)
        {
            if (ChoiceMode != ChoiceMode.None) SetItemChecked(position, ChoiceMode == ChoiceMode.Single || !IsItemChecked(position));
            return base.PerformItemClick(view, position, id);
        }

        public interface IOnScrollListener : IJavaObject
        {
            void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
            void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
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
        private readonly List<View> _headers = new List<View>();
        private readonly List<View> _footers = new List<View>();

        public ListView(Context context) : base(context) { }
        public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ListView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ListView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public void AddHeaderView(View v) { _headers.Add(v); RequestPopulate(); }
        public void AddHeaderView(View v, Java.Lang.Object data, bool isSelectable) => AddHeaderView(v);
        public void AddFooterView(View v) { _footers.Add(v); RequestPopulate(); }
        public void AddFooterView(View v, Java.Lang.Object data, bool isSelectable) => AddFooterView(v);
        protected override int ChildIndexOf(int position) => position + _headers.Count;

        public override void Populate()
        {
            foreach (var h in _headers.Concat(_footers)) (h.Parent as ViewGroup)?.RemoveView(h);
            base.Populate();
            for (var i = 0; i < _headers.Count; i++) AddView(_headers[i], i);
            foreach (var f in _footers) AddView(f);
        }
    }

    public class GridView : AbsListView
    {
        public const int AutoFit = -1;
        public GridView(Context context) : base(context) { }
        public GridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (int.TryParse(attrs?.GetAttributeValue(XmlAttributeSet.AndroidNamespace, "numColumns"), out var n)) NumColumns = n;
        }
        public GridView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected GridView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public int NumColumns { get; set; } = AutoFit;
        public StretchMode StretchMode { get; set; }
    }

    public enum StretchMode { NoStretch = 0 }

    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>A spinner shows only its selected item (the first once items arrive).</summary>
        public override void Populate()
        {
            RemoveAllViews();
            var adapter = Adapter;
            if (adapter == null || adapter.Count == 0) return;
            if (SelectedItemPosition < 0 || SelectedItemPosition >= adapter.Count) { base.SetSelection(0); return; }
            AddView(adapter.GetView(SelectedItemPosition, null, this));
        }

        protected override int ChildIndexOf(int position) => position == SelectedItemPosition ? 0 : -1;
        protected override void OnSelectionChanged() => Populate();
        public void SetSelection(int position, bool animate) => SetSelection(position);
    }

    public class Spinner : AbsSpinner
    {
        public Spinner(Context context) : base(context) { }
        public Spinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public Spinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected Spinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        /// <summary>True while its drop-down is open (a click opens it).</summary>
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
        public virtual void OnInvalidated() { }
    }

}
