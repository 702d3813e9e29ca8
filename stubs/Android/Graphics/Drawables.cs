// Stands in for Android (Mono.Android / AndroidX / Material): Android.Graphics.Drawables Drawable and the kinds the app makes (colour, bitmap, picture, shape).
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        protected Drawable() { }
        protected Drawable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The resource it came from (0 when made in code): lets a host name the image.</summary>
        public int ResourceId { get; set; }
        public Rect Bounds { get; private set; } = new Rect();
        public void SetBounds(int left, int top, int right, int bottom) { Bounds = new Rect(left, top, right, bottom); OnBoundsChange(Bounds); }
        protected virtual void OnBoundsChange(Rect bounds) { }
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public virtual int MinimumWidth => Math.Max(0, IntrinsicWidth);
        public virtual int MinimumHeight => Math.Max(0, IntrinsicHeight);
        public virtual int Alpha { get; set; } = 255;
        public abstract void Draw(Canvas canvas);
        public abstract void SetAlpha(int alpha);
        public abstract void SetColorFilter(ColorFilter colorFilter);
        public abstract int Opacity { get; }
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => SetColorFilter(new PorterDuffColorFilter(color, mode));
        public void ClearColorFilter() => SetColorFilter(null);
        public virtual void SetTint(int tintColor) => TintList = ColorStateList.ValueOf(new Color(tintColor));
        public virtual void SetTintList(ColorStateList tint) => TintList = tint;
        public ColorStateList TintList { get; private set; }
        public void InvalidateSelf() { }
        public virtual Drawable Current => this;
        public bool SetVisible(bool visible, bool restart) => true;
    }

    public enum Format { Translucent = -3, Opaque = -1 }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
        public override void Draw(Canvas canvas) => canvas.DrawColor(Color);
        public override void SetAlpha(int alpha) => Alpha = alpha;
        public override void SetColorFilter(ColorFilter colorFilter) { }
        public override int Opacity => Color.A == 255 ? (int)Format.Opaque : (int)Format.Translucent;
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
        /// <summary>The resource name when loaded from one.</summary>
        public string Name { get; set; }
        public Paint Paint { get; } = new Paint();
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
        public override void Draw(Canvas canvas) => canvas.DrawBitmap(Bitmap, 0, 0, Paint);
        public override void SetAlpha(int alpha) => Alpha = alpha;
        public override void SetColorFilter(ColorFilter colorFilter) => Paint.ColorFilter = colorFilter;
        public override int Opacity => (int)Format.Translucent;
    }

    public class PictureDrawable : Drawable
    {
        public PictureDrawable(Picture picture) { Picture = picture; }
        public Picture Picture { get; set; }
        public override int IntrinsicWidth => Picture?.Width ?? -1;
        public override int IntrinsicHeight => Picture?.Height ?? -1;
        public override void Draw(Canvas canvas) { if (Picture != null) canvas.DrawPicture(Picture); }
        public override void SetAlpha(int alpha) => Alpha = alpha;
        public override void SetColorFilter(ColorFilter colorFilter) { }
        public override int Opacity => (int)Format.Translucent;
    }

    public class GradientDrawable : Drawable
    {
        public GradientDrawable() { }
        public Color Color { get; set; }
        public void SetColor(Color color) => Color = color;
        public void SetColor(int argb) => Color = new Color(argb);
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public float CornerRadius { get; set; }
        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds, new Paint { Color = Color });
        public override void SetAlpha(int alpha) => Alpha = alpha;
        public override void SetColorFilter(ColorFilter colorFilter) { }
        public override int Opacity => (int)Format.Translucent;
    }
}
