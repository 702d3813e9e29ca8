// Stands in for Xam.Animations: fade and slide animations on views; with no frames to draw, each sets the view's end state at once.
using System;
using System.Threading.Tasks;
using Android.Views;

namespace Xam.Animations
{
    /// <summary>An animation's end state: the alpha it leaves, or the offset it leaves in view widths.</summary>
    public class Animation(TimeSpan duration, float? alpha, float? offset)
    {
        public TimeSpan Duration { get; } = duration;
        public float? Alpha { get; } = alpha;
        public float? Offset { get; } = offset;
    }

    public static class Animations
    {
        public static Animation FadeIn(TimeSpan duration) => new Animation(duration, 1f, null);
        public static Animation FadeOut(TimeSpan duration) => new Animation(duration, 0f, null);
        public static Animation SlideLeftIn(TimeSpan duration) => new Animation(duration, null, 0f);
        public static Animation SlideRightIn(TimeSpan duration) => new Animation(duration, null, 0f);
        public static Animation SlideLeftOut(TimeSpan duration) => new Animation(duration, null, -1f);
        public static Animation SlideRightOut(TimeSpan duration) => new Animation(duration, null, 1f);
    }

    public static class AnimationExtensions
    {
        public static Task AnimateAsync(this View view, Animation animation)
        {
            if (animation.Alpha is float a) view.Alpha = a;
            if (animation.Offset is float o) view.TranslationX = o * view.Width;
            return Task.CompletedTask;
        }
    }
}
