using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Draws a red circle with a white bold count in the top-right corner of its bounds; nothing is
    /// drawn while the count is zero or negative.
    /// </summary>
    public class BadgeDrawable : Drawable
    {

        private float mTextSize;
        private Rect mTxtRect = new Rect();
        private Paint mBadgePaint;
        private Paint mTextPaint;
        private String mCount = "";
        private bool mWillDraw;

        /// <summary>
        /// JNI constructor used when the runtime recreates the managed wrapper; it leaves the
        /// paints unset, so Draw only works on instances built with a Context.
        /// </summary>
        public BadgeDrawable(IntPtr a, JniHandleOwnership b) : base(a, b)
        {
        }

        public BadgeDrawable(Context context)
        {
            mTextSize = context.Resources.GetDimension(Resource.Dimension.badge_size);

            mBadgePaint = new Paint();
            mBadgePaint.Color = Color.Red;
            mBadgePaint.AntiAlias = true;
            mBadgePaint.SetStyle(Paint.Style.Fill);

            mTextPaint = new Paint();
            mTextPaint.Color = Color.White;
            mTextPaint.SetTypeface(Typeface.DefaultBold);
            mTextPaint.TextSize = mTextSize;
            mTextPaint.AntiAlias = true;
            mTextPaint.TextAlign = Paint.Align.Center;
        }

        public override void Draw(Canvas canvas)
        {
            if (!mWillDraw)
            {
                return;
            }

            // Sizes are taken from Bounds, so drawing follows whatever bounds the host view sets.
            float width = Bounds.Right - Bounds.Left;
            float height = Bounds.Bottom - Bounds.Top;

            // Radius of the badge
            float radius = ((Math.Min(width, height) / 2) - 1) / 2;

            // Position the badge in the top-right quadrant of the icon.
            float centerX = width - radius - 1;
            // With 100x100 bounds: radius = (50 - 1) / 2 = 24.5, centre at (74.5, 25.5), one pixel
            // in from the top and right edges.
            float centerY = radius + 1;

            // Draw badge circle.
            canvas.DrawCircle(centerX, centerY, radius, mBadgePaint);

            // Draw badge count text inside the circle.
            mTextPaint.GetTextBounds(mCount, 0, mCount.Length, mTxtRect);
            float textHeight = mTxtRect.Bottom - mTxtRect.Top;
            // Text is drawn from its baseline, so shifting by half the text height centres the
            // glyphs vertically on the circle.
            float textY = centerY + (textHeight / 2);
            canvas.DrawText(mCount, centerX, textY, mTextPaint);
        }

        /*
        Sets the count (i.e notifications) to display.
        */
        public void SetCount(int count)
        {
            mCount = count.ToString();

            // Only draw a badge if there are notifications.
            mWillDraw = count > 0;
            // Requests a redraw so the new count or hidden state shows immediately.
            InvalidateSelf();
        }

        /// <summary>
        /// Alpha and colour filters are ignored; the badge always draws with its fixed colours.
        /// </summary>
        public override void SetAlpha(int alpha)
        {
            // do nothing
        }

        public override void SetColorFilter(ColorFilter cf)
        {
            // do nothing
        }

        /// <summary>
        /// 0 is PixelFormat.Unknown.
        /// </summary>
        public override int Opacity => 0;
    }
}
