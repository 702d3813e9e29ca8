// Stands in for Android (Mono.Android / AndroidX / Material): AndroidX ViewPager (+PagerAdapter), SwipeRefreshLayout, ConstraintLayout.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();
        protected PagerAdapter() { }

        public abstract int Count { get; }
        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);
        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) => throw new NotSupportedException("Required method instantiateItem was not overridden");
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual void StartUpdate(ViewGroup container) { }
        public virtual void FinishUpdate(ViewGroup container) { }
        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object) { }
        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;
        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position) => null;
        public virtual void NotifyDataSetChanged() { foreach (var o in _observers.ToList()) o.OnChanged(); }
        public void RegisterDataSetObserver(DataSetObserver observer) => _observers.Add(observer);
        public void UnregisterDataSetObserver(DataSetObserver observer) => _observers.Remove(observer);
    }

    /// <summary>Keeps the pages within OffscreenPageLimit of the current one instantiated (on the UI queue).</summary>
    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private int _current;
        private readonly Dictionary<int, Java.Lang.Object> _pages = new Dictionary<int, Java.Lang.Object>();
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private readonly Observer _observer;
        private bool _pending;

        public ViewPager(Context context) : this(context, null) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }

        public int OffscreenPageLimit { get; set; } = 1;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;
        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Remove(listener);

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.UnregisterDataSetObserver(_observer);
                    DestroyPages(_pages.Keys.ToList());
                }
                _adapter = value;
                _current = 0;
                value?.RegisterDataSetObserver(_observer);
                RequestPopulate();
            }
        }

        public int CurrentItem { get => _current; set => SetCurrentItem(value, true); }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0) return;
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            var changed = item != _current;
            _current = item;
            Populate();
            // The smoothScroll argument is ignored and the page changes at once, where AndroidX
            // animates when it is true and, without animation, reports the selection before the
            // scroll, the reverse of the order used here.
            foreach (var l in _listeners.ToList()) l.OnPageScrolled(item, 0, 0);
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0, 0));
            if (!changed) return;
            foreach (var l in _listeners.ToList()) l.OnPageSelected(item);
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(0));
        }

        /// <summary>The view of the page now shown.</summary>
        public View CurrentPageView => _adapter != null && _pages.TryGetValue(_current, out var o) ? Children.FirstOrDefault(c => _adapter.IsViewFromObject(c, o)) : null;

        private void RequestPopulate()
        {
            if (_pending) return;
            _pending = true;
            Post(() => { if (_pending) Populate(); });
        }

        public void Populate()
        {
            _pending = false;
            if (_adapter == null) return;
            var count = _adapter.Count;
            var from = Math.Max(0, _current - OffscreenPageLimit);
            var to = Math.Min(count - 1, _current + OffscreenPageLimit);
            _adapter.StartUpdate(this);
            DestroyPages(_pages.Keys.Where(p => p < from || p > to || p >= count).ToList());
            for (var i = from; i <= to; i++)
                if (!_pages.ContainsKey(i)) _pages[i] = _adapter.InstantiateItem(this, i);
            if (_pages.TryGetValue(_current, out var primary)) _adapter.SetPrimaryItem(this, _current, primary);
            _adapter.FinishUpdate(this);
        }

        private void DestroyPages(List<int> positions)
        {
            if (positions.Count == 0) return;
            foreach (var p in positions)
            {
                _adapter.DestroyItem(this, p, _pages[p]);
                _pages.Remove(p);
            }
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly ViewPager _pager;
            public Observer(ViewPager pager) { _pager = pager; }
            public override void OnChanged()
            {
                // Only PositionNone is acted on, so a page whose new position differs stays under
                // its old index, where AndroidX moves it to the position GetItemPosition returns.
                foreach (var kv in _pager._pages.ToList())
                    if (_pager._adapter.GetItemPosition(kv.Value) == PagerAdapter.PositionNone) _pager.DestroyPages(new List<int> { kv.Key });
                _pager.RequestPopulate();
            }
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float offset, int offsetPixels) { Position = position; PositionOffset = offset; PositionOffsetPixels = offsetPixels; }
            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; }
        }
    }
}

namespace AndroidX.SwipeRefreshLayout.Widget
{
    public class SwipeRefreshLayout : ViewGroup
    {
        public SwipeRefreshLayout(Context context) : base(context) { }
        public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public bool Refreshing { get; set; }
        public event EventHandler Refresh;
        /// <summary>
        /// The colors are ignored, where AndroidX uses them for the spinning progress indicator.
        /// </summary>
        public void SetColorSchemeResources(params int[] colorResIds) { }

        /// <summary>Acts as a pull-down: shows the indicator and asks the listeners to refresh.</summary>
        public void PerformRefresh()
        {
            Refreshing = true;
            Refresh?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnRefreshListener : IJavaObject { void OnRefresh(); }
    }
}

namespace AndroidX.ConstraintLayout.Widget
{
    public class ConstraintLayout : ViewGroup
    {
        public ConstraintLayout(Context context) : base(context) { }
        public ConstraintLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ConstraintLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }
}



