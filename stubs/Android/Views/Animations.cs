// Stands in for Android (Mono.Android / AndroidX / Material): Android.Views.Animations (tween animations that end at once) and Android.Animation (ValueAnimator stepping to its end value).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Views.Animations
{
    /// <summary>A tween: no frames are drawn; started on a view it ends on the next turn of the UI queue.</summary>
    public abstract class Animation : Java.Lang.Object
    {
        public long Duration { get; set; }
        public bool FillAfter { get; set; }
        public bool FillBefore { get; set; } = true;
        public RepeatMode RepeatMode { get; set; }
        public IInterpolator Interpolator { get; set; }
        public bool HasStarted { get; private set; }
        public bool HasEnded { get; private set; }
        public event EventHandler<AnimationStartEventArgs> AnimationStart;
        public event EventHandler<AnimationEndEventArgs> AnimationEnd;
        public void Start() => HasStarted = true;
        /// <summary>
        /// Only marks the animation ended and raises no AnimationEnd, unlike Android, where
        /// cancelling a started animation notifies its end.
        /// </summary>
        public void Cancel() => HasEnded = true;
        public void Reset() { HasStarted = HasEnded = false; }

        internal void RunOn(View view)
        {
            HasStarted = true;
            HasEnded = false;
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            // Duration, the interpolator and repeats are ignored: the end comes on the next
            // RunUntilIdle turn, however long the animation is.
            view.Post(() =>
            {
                if (HasEnded) return;
                HasEnded = true;
                AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
                if (view.Animation == this && !FillAfter) view.ClearAnimation();
            });
        }

        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationStart(Animation animation);
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs { public AnimationStartEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationEndEventArgs : EventArgs { public AnimationEndEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
        public class AnimationRepeatEventArgs : EventArgs { public AnimationRepeatEventArgs(Animation a) { Animation = a; } public Animation Animation { get; } }
    }

    public enum RepeatMode { Restart = 1 }
    public enum Dimension { Absolute = 0 }

    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha) { FromAlpha = fromAlpha; ToAlpha = toAlpha; }
        public float FromAlpha { get; }
        public float ToAlpha { get; }
    }

    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta) { }
        public TranslateAnimation(Dimension fromXType, float fromXValue, Dimension toXType, float toXValue, Dimension fromYType, float fromYValue, Dimension toYType, float toYValue) { }
    }

    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY) { }
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees) { }
        public RotateAnimation(float fromDegrees, float toDegrees, Dimension pivotXType, float pivotXValue, Dimension pivotYType, float pivotYValue) { }
    }

    public class AnimationSet : Animation
    {
        public AnimationSet(bool shareInterpolator) { }
        public List<Animation> Animations { get; } = new List<Animation>();
        public void AddAnimation(Animation a) => Animations.Add(a);
    }

    /// <summary>An animation loaded from res/anim: kept by resource id, it runs as any tween.</summary>
    public class ResourceAnimation : Animation
    {
        public ResourceAnimation(int resourceId) { ResourceId = resourceId; }
        public int ResourceId { get; }
    }

    public static class AnimationUtils
    {
        public static Animation LoadAnimation(Context context, int id) => new ResourceAnimation(id);
    }

    public interface IInterpolator : Android.Animation.ITimeInterpolator { }
    /// <summary>
    /// The factor is ignored, so the curve is always input squared, whereas Android raises input to
    /// twice the factor; DecelerateInterpolator likewise ignores its factor.
    /// </summary>
    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator { public AccelerateInterpolator() { } public AccelerateInterpolator(float f) { } public float GetInterpolation(float input) => input * input; }
    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator { public DecelerateInterpolator() { } public DecelerateInterpolator(float f) { } public float GetInterpolation(float input) => 1 - (1 - input) * (1 - input); }
    /// <summary>
    /// Returns input unchanged, with no overshoot, unlike Android.
    /// </summary>
    public class OvershootInterpolator : Java.Lang.Object, IInterpolator { public OvershootInterpolator() { } public OvershootInterpolator(float t) { } public float GetInterpolation(float input) => input; }
}

namespace Android.Animation
{
    public interface ITimeInterpolator : IJavaObject { float GetInterpolation(float input); }

    public abstract class Animator : Java.Lang.Object
    {
        private readonly List<IAnimatorListener> _listeners = new List<IAnimatorListener>();
        public long Duration { get; protected set; }
        public long StartDelay { get; set; }
        public bool IsRunning { get; protected set; }
        public bool IsStarted => IsRunning;
        public ITimeInterpolator Interpolator { get; set; }
        public void SetInterpolator(ITimeInterpolator value) => Interpolator = value;
        public event EventHandler AnimationStart;
        public event EventHandler AnimationEnd;
        public event EventHandler AnimationCancel;
        public virtual void Start() { IsRunning = true; foreach (var l in _listeners.ToArray()) l.OnAnimationStart(this); AnimationStart?.Invoke(this, EventArgs.Empty); }
        public virtual void Cancel() { if (!IsRunning) return; foreach (var l in _listeners.ToArray()) l.OnAnimationCancel(this); AnimationCancel?.Invoke(this, EventArgs.Empty); End(); }
        public virtual void End() { if (!IsRunning) return; IsRunning = false; foreach (var l in _listeners.ToArray()) l.OnAnimationEnd(this); AnimationEnd?.Invoke(this, EventArgs.Empty); }

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationStart(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationCancel(Animator animation);
            void OnAnimationRepeat(Animator animation);
        }
    }

    /// <summary>Runs as two frames on the UI queue: the start value, then the end value, then ends.</summary>
    public class ValueAnimator : Animator
    {
        private object[] _values = new object[0];
        public object AnimatedValue { get; private set; }
        public float AnimatedFraction { get; private set; }
        public event EventHandler<AnimatorUpdateEventArgs> Update;
        public static ValueAnimator OfInt(params int[] values) => new ValueAnimator { _values = Array.ConvertAll(values, v => (object)v) };
        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { _values = Array.ConvertAll(values, v => (object)v) };
        public ValueAnimator SetDuration(long duration) { Duration = duration; return this; }

        public override void Start()
        {
            base.Start();
            if (_values.Length == 0) { End(); return; }
            Frame(0, 0f);
            // Only the first and last values are ever reported, with no interpolator or
            // intermediate frames. The end frame comes after StartDelay plus Duration of virtual
            // queue time.
            new OS.Handler().PostDelayed(() => { if (!IsRunning) return; Frame(_values.Length - 1, 1f); End(); }, StartDelay + Duration);
        }

        private void Frame(int index, float fraction)
        {
            AnimatedValue = _values[index];
            AnimatedFraction = fraction;
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation) { Animation = animation; }
            public ValueAnimator Animation { get; }
        }
    }

    public class ObjectAnimator : ValueAnimator
    {
        /// <summary>
        /// Target, property name and values are all ignored, so the animator has no values and
        /// Start ends it at once; Android's ObjectAnimator sets the named property on the target.
        /// </summary>
        public static ObjectAnimator OfFloat(Java.Lang.Object target, string propertyName, params float[] values) => new ObjectAnimator();
    }

    public class StateListAnimator : Java.Lang.Object { }

    public class LayoutTransition : Java.Lang.Object
    {
    }
}
