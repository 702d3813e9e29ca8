using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace TalsaTix.Fleet.Droid.Controls
{
    /// <summary>
    /// A text view turned a quarter left, reading bottom to top, as a chart's y-axis label.
    /// </summary>
    public class VerticalTextView : TextView
    {
        public VerticalTextView(Context context) : base(context)
        {
        }

        public VerticalTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(heightMeasureSpec, widthMeasureSpec);
            SetMeasuredDimension(MeasuredHeight, MeasuredWidth);
        }

        protected override void OnDraw(Canvas canvas)
        {
            canvas.Save();
            canvas.Translate(0, Height);
            canvas.Rotate(-90);
            base.OnDraw(canvas);
            canvas.Restore();
        }
    }
}
