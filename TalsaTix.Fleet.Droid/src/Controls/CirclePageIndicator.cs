/*
 * Draws one dot per page of an attached ViewPager and fills the dot of the current page. It
 * registers itself as the pager's page-change listener. It keeps _currentPage in step, redraws on
 * each change, and passes every pager event on to an optional listener. OnDraw centres the row of
 * dots horizontally and vertically.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace TalsaTix.Fleet.Droid.Controls
{
    /// <summary>
    /// A row of dots under a view pager, one per page, the current page's dot filled.
    /// </summary>
    public class CirclePageIndicator : View, IPageIndicator
    {
        private readonly Paint _pagePaint = new Paint(PaintFlags.AntiAlias) { Color = Color.LightGray };
        private readonly Paint _currentPaint = new Paint(PaintFlags.AntiAlias) { Color = Color.DarkGray };
        private ViewPager _viewPager;
        private ViewPager.IOnPageChangeListener _listener;
        private int _currentPage;

        public CirclePageIndicator(Context context) : this(context, null)
        {
        }

        public CirclePageIndicator(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            // The default radius is 4 dp, converted to pixels for this screen.
            Radius = TypedValue.ApplyDimension(ComplexUnitType.Dip, 4, context.Resources.DisplayMetrics);
        }

        public float Radius { get; set; }

        public int CurrentPage => _currentPage;

        /// <summary>
        /// Passing the pager that is already attached does nothing; otherwise the old pager loses
        /// this listener before the new one gains it.
        /// </summary>
        public void SetViewPager(ViewPager view)
        {
            if (_viewPager == view)
            {
                return;
            }
            _viewPager?.RemoveOnPageChangeListener(this);
            _viewPager = view;
            _viewPager.AddOnPageChangeListener(this);
            _currentPage = _viewPager.CurrentItem;
            Invalidate();
        }

        public void SetViewPager(ViewPager view, int initialPosition)
        {
            SetViewPager(view);
            SetCurrentItem(initialPosition);
        }

        public void SetCurrentItem(int item)
        {
            // Needs a pager; calling this before SetViewPager throws on the null _viewPager.
            _viewPager.CurrentItem = item;
            _currentPage = item;
            Invalidate();
        }

        /// <summary>
        /// The outside listener only receives the pager's events forwarded below; it is never
        /// attached to the pager directly.
        /// </summary>
        public void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener) => _listener = listener;

        public void NotifyDataSetChanged() => Invalidate();

        public void OnPageScrollStateChanged(int state) => _listener?.OnPageScrollStateChanged(state);

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) =>
            _listener?.OnPageScrolled(position, positionOffset, positionOffsetPixels);

        public void OnPageSelected(int position)
        {
            _currentPage = position;
            Invalidate();
            _listener?.OnPageSelected(position);
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            // No pager or no adapter gives a count of 0, so nothing is drawn.
            var count = _viewPager?.Adapter?.Count ?? 0;
            var step = Radius * 3;
            // Centres of adjacent dots are 3 radii apart. Example: Radius 4, 3 pages, Width 100
            // gives step 12 and left (100 − 36 + 4) / 2 + 4 = 38, so the centres are 38, 50 and
            // 62, centred on 50.
            var left = (Width - step * count + Radius) / 2 + Radius;
            for (var i = 0; i < count; i++)
            {
                canvas.DrawCircle(left + i * step, Height / 2f, Radius, i == _currentPage ? _currentPaint : _pagePaint);
            }
        }
    }
}
