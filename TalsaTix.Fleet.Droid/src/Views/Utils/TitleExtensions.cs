/*
 * Pads a title TextView by 48 dp per extra toolbar item on the opposite side, so the title stays
 * centred when left and right toolbar menus differ in count.
 */
using Android.App;
using Android.Util;
using Android.Widget;

namespace TalsaTix.Fleet.Droid.Views.Utils
{
    public static class TitleExtensions
    {
        public static void OffsetPageTitle(this TextView titleView, int rightSideToolbarMenuCount = 0, int leftSideToolbarMenuCount = 0)
        {
            // 48 dp in pixels for this screen, e.g. 96 px at a density of 2.0.
            var viewPadding = (int) TypedValue.ApplyDimension(ComplexUnitType.Dip, 48, Application.Context.Resources.DisplayMetrics);
            // The padding goes on the side with fewer items; e.g. right 2 and left 0 at density
            // 2.0 gives 96 × 2 = 192 px of left padding.
            if (leftSideToolbarMenuCount > rightSideToolbarMenuCount)
            {
                viewPadding *= leftSideToolbarMenuCount - rightSideToolbarMenuCount;
                titleView.SetPadding(0, 0, viewPadding, 0);
            }
            else if (rightSideToolbarMenuCount > leftSideToolbarMenuCount)
            {
                viewPadding *= rightSideToolbarMenuCount - leftSideToolbarMenuCount;
                titleView.SetPadding(viewPadding, 0, 0, 0);
            }
            else
            {
                titleView.SetPadding(0, 0, 0, 0);
            }
        }
    }
}
