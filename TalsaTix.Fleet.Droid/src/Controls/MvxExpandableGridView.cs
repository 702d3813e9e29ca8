/*
 * Grid view that measures itself to the full height of its rows and writes that height into its
 * layout parameters, so the parent lays it out at full size and the grid has nothing left to
 * scroll.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using MvvmCross.Platforms.Android.Binding.Views;

namespace TalsaTix.Fleet.Droid.Controls
{
    public class MvxExpandableGridView : MvxGridView
    {
        public MvxExpandableGridView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public MvxExpandableGridView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs,
            adapter)
        {
        }

        protected MvxExpandableGridView(
            System.IntPtr javaReference,
            JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // MeasuredSizeMask is the largest size a measure spec can carry, so AtMost with it
            // lets the grid grow to fit every row.
            var expandSpec = MeasureSpec.MakeMeasureSpec(MeasuredSizeMask, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, expandSpec);

            var layoutParams = LayoutParameters;
            layoutParams.Height = MeasuredHeight;
        }
    }
}
