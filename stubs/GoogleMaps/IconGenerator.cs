// Stands in for Google Maps Android utility library (Com.Google.Maps.Android.UI): IconGenerator makes a label bitmap sized to its text.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace Com.Google.Maps.Android.UI
{
    public class IconGenerator(Context context) : Java.Lang.Object
    {
        readonly Paint _paint = new Paint();

        public Context Context => context;
        public int TextAppearance { get; private set; }
        public Drawable Background { get; private set; }

        public void SetTextAppearance(int resId) => TextAppearance = resId;
        public void SetBackground(Drawable background) => Background = background;

        public Bitmap MakeIcon(string text) => Bitmap.CreateBitmap((int)System.Math.Ceiling(_paint.MeasureText(text ?? "")) + 20, (int)System.Math.Ceiling(_paint.TextSize) + 20, Bitmap.Config.Argb8888);
    }
}
