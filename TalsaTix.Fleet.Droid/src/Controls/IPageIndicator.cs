/*
 * Page indicator contract: it attaches to a ViewPager, listens to its page changes, moves to an
 * item and accepts another page change listener.
 */
using AndroidX.ViewPager.Widget;

namespace TalsaTix.Fleet.Droid.Controls
{
    public interface IPageIndicator : ViewPager.IOnPageChangeListener
    {
        void SetViewPager(ViewPager view);
        void SetViewPager(ViewPager view, int initialPosition);
        void SetCurrentItem(int item);
        void SetOnPageChangeListener(ViewPager.IOnPageChangeListener listener);
        void NotifyDataSetChanged();
    }
}
