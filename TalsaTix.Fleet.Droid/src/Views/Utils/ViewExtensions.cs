using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Util;
using Android.Views;
using TalsaTix.Fleet.Core.ViewModels.DirtyCheckModels;

namespace TalsaTix.Fleet.Droid.Views.Utils
{
    public static class ViewExtensions
    {
        /// <summary>
        /// Increases a view's touch area by a dp amount
        /// </summary>
        /// <param name="view">The view to update</param>
        /// <param name="top">The amount to increase the touch area by from the top</param>
        /// <param name="bottom">The amount to increase the touch area by from the bottom</param>
        /// <param name="right">The amount to increase the touch area by from the right</param>
        /// <param name="left">The amount to increase the touch area by from the left</param>
        public static void UpdateTouchArea(this View view, int top, int bottom, int right, int left)
        {
            // The hit rect is in the parent's coordinates, as TouchDelegate expects, and is only
            // meaningful after the view has been laid out.
            var parentRect = new Rect();
            view.GetHitRect(parentRect);
            parentRect.Right += view.Context.DpToPx(right);
            parentRect.Top -= view.Context.DpToPx(top);
            parentRect.Left -= view.Context.DpToPx(left);
            parentRect.Bottom += view.Context.DpToPx(bottom);
            // A parent holds a single TouchDelegate, so enlarging a second child of the same
            // parent replaces the first one.
            if (view.Parent is View parentView)
            {
                parentView.TouchDelegate = new TouchDelegate(parentRect, view);
            }
        }

        /// <summary>
        /// Increases a view's touch area by a dp amount
        /// </summary>
        /// <param name="view">The view to update</param>
        /// <param name="verticalBound">The amount to increase the touch area by in the Y direction</param>
        /// <param name="horizontalBound">The amount to increase the touch area by in the X direction</param>
        public static void UpdateTouchArea(this View view, int verticalBound, int horizontalBound)
        {
            view.UpdateTouchArea(verticalBound, verticalBound, horizontalBound, horizontalBound);
        }

        /// <summary>
        /// Increases a view's touch area by a dp amount
        /// </summary>
        /// <param name="view">The view to update</param>
        /// <param name="bound">The amount to increase the touch area by in all directions</param>
        public static void UpdateTouchArea(this View view, int bound)
        {
            view.UpdateTouchArea(bound, bound, bound, bound);
        }

        /// <summary>
        /// The result is truncated toward zero. For example, 10dp at density 2.75 gives 27.5, which
        /// becomes 27px.
        /// </summary>
        public static int DpToPx(this Context context, int dp)
        {
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, dp, context.Resources.DisplayMetrics);
        }

        /// <summary>
        /// Tablets are held in landscape and phones in portrait; the sensor can still flip either
        /// one by 180 degrees.
        /// </summary>
        public static void SetOrientation(this AppCompatActivity activity)
        {
            if (activity.IsTablet())
            {
                activity.RequestedOrientation = ScreenOrientation.SensorLandscape;
            }
            else
            {
                activity.RequestedOrientation = ScreenOrientation.SensorPortrait;
            }
        }

        /// <summary>
        /// This follows the isTablet bool resource. GetDeviceType in ApplicationConfiguration uses
        /// the screen layout size instead, so the two checks rest on different sources.
        /// </summary>
        public static bool IsTablet(this ContextWrapper contextWrapper)
        {
            return contextWrapper.Resources.GetBoolean(Resource.Boolean.isTablet);
        }

        public static bool IsTablet(this Fragment fragment)
        {
            return fragment.Resources.GetBoolean(Resource.Boolean.isTablet);
        }

        /// <summary>
        /// Handled tells the caller to stop the default back navigation after asking for
        /// confirmation. With no unsaved changes, NotHandled lets back proceed.
        /// </summary>
        public static BackState DirtyCheckHandleBack(this IDirtyCheckViewModel dirtyCheckViewModel)
        {
            if (dirtyCheckViewModel.IsDirty)
            {
                dirtyCheckViewModel.ConfirmLoseChangesCommand.Execute();
                return BackState.Handled;
            }
            return BackState.NotHandled;
        }
    }
}
