// Stands in for Android (Mono.Android / AndroidX / Material): Android.Views Window, WindowManager, ContextThemeWrapper, menus, input events, gravity, property animator.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;

namespace Android.Views
{
    public class ContextThemeWrapper : ContextWrapper
    {
        public ContextThemeWrapper() : base(null) { }
        public ContextThemeWrapper(Context @base, int themeResId) : base(@base) { ThemeResId = themeResId; }
        protected ContextThemeWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public int ThemeResId { get; private set; }
    }

    [Flags]
    public enum WindowManagerFlags
    { NotTouchModal = 32, Fullscreen = 1024 }

    [Flags]
    public enum SoftInput { StateAlwaysHidden = 3, AdjustResize = 16 }

    [Flags]
    public enum GravityFlags
    { Left = 3, Right = 5, Top = 48, Bottom = 80, CenterVertical = 16, CenterHorizontal = 1, Center = 17, End = 8388613 }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }
        public WindowManagerFlags Flags { get; set; }
        public GravityFlags Gravity { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        public float Alpha { get; set; } = 1;
        public int WindowAnimations { get; set; }
    }

    /// <summary>A window: its decor view holds the content frame (android:id/content).</summary>
    public class Window : Java.Lang.Object
    {
        public Window(Context context)
        {
            Context = context;
            DecorView = new FrameLayout(context);
            ContentParent = new FrameLayout(context) { Id = Android.Resource.Id.Content };
            ((FrameLayout)DecorView).AddView(ContentParent);
        }

        public Context Context { get; }
        public View DecorView { get; }
        public FrameLayout ContentParent { get; }
        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();
        public Drawable BackgroundDrawable { get; private set; }
        public View CurrentFocus => (DecorView as ViewGroup)?.FindFocusedChild();
        public T FindViewById<T>(int id) where T : View => DecorView.FindViewById<T>(id);
        public View FindViewById(int id) => DecorView.FindViewById(id);
        public void SetContentView(View view) { ContentParent.RemoveAllViews(); ContentParent.AddView(view); }
        public void SetContentView(View view, ViewGroup.LayoutParams lp) { ContentParent.RemoveAllViews(); ContentParent.AddView(view, lp); }
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetGravity(GravityFlags gravity) => Attributes.Gravity = gravity;
        public void SetLayout(int width, int height) { Attributes.Width = width; Attributes.Height = height; }
        public void SetBackgroundDrawable(Drawable drawable) => BackgroundDrawable = drawable;
    }

    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    public class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
        /// <summary>
        /// The view is neither added to, updated in nor removed from any window in this stub,
        /// whereas Android's WindowManager puts it on screen as its own window.
        /// </summary>
        public void AddView(View view, ViewGroup.LayoutParams @params) { }
        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params) { }
        public void RemoveView(View view) { }
    }

    public enum SurfaceOrientation { Rotation0 = 0 }

    public class Display : Java.Lang.Object
    {
        /// <summary>
        /// Always reports Rotation0 in this stub, unlike Android, which gives the display's current
        /// rotation.
        /// </summary>
        public SurfaceOrientation Rotation => SurfaceOrientation.Rotation0;
        public int Width => Content.Res.Resources.System.DisplayMetrics.WidthPixels;
        public int Height => Content.Res.Resources.System.DisplayMetrics.HeightPixels;
        public void GetSize(Point outSize) { outSize.X = Width; outSize.Y = Height; }
        public void GetMetrics(Util.DisplayMetrics outMetrics) { outMetrics.WidthPixels = Width; outMetrics.HeightPixels = Height; }
    }

    // ---- menus ----
    public enum ShowAsAction { Always = 2 }

    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        int GroupId { get; }
        int Order { get; }
        string TitleFormatted { get; }
        bool IsVisible { get; }
        bool IsEnabled { get; }
        bool IsChecked { get; }
        View ActionView { get; }
        IMenuItem SetTitle(string title);
        IMenuItem SetIcon(int iconRes);
        IMenuItem SetIcon(Drawable icon);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetEnabled(bool enabled);
        IMenuItem SetChecked(bool @checked);
        IMenuItem SetActionView(View view);
        void SetShowAsAction(ShowAsAction actionEnum);
        IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener listener);
    }

    public interface IMenuItemOnMenuItemClickListener : IJavaObject
    {
        bool OnMenuItemClick(IMenuItem item);
    }

    public interface IMenu : IJavaObject
    {
        IMenuItem Add(int groupId, int itemId, int order, string title);
        IMenuItem Add(string title);
        IMenuItem FindItem(int id);
        IMenuItem GetItem(int index);
        int Size();
        bool HasVisibleItems { get; }
        void Clear();
        void RemoveItem(int id);
    }

    public static class Menu
    {
        public const int None = 0;
        public const int First = 1;
    }

    public class MenuItem : Java.Lang.Object, IMenuItem
    {
        private IMenuItemOnMenuItemClickListener _listener;
        public MenuItem(int groupId, int itemId, int order, string title) { GroupId = groupId; ItemId = itemId; Order = order; TitleFormatted = title; }
        public int ItemId { get; }
        public int GroupId { get; }
        public int Order { get; }
        public string TitleFormatted { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public bool IsEnabled { get; private set; } = true;
        public bool IsChecked { get; private set; }
        public Drawable Icon { get; private set; }
        public View ActionView { get; private set; }
        public ShowAsAction ShowAsAction { get; private set; }
        public IMenuItem SetTitle(string title) { TitleFormatted = title; return this; }
        public IMenuItem SetIcon(int iconRes) { Icon = iconRes == 0 ? null : Content.Res.Resources.System.GetDrawable(iconRes); return this; }
        public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetEnabled(bool enabled) { IsEnabled = enabled; return this; }
        public IMenuItem SetChecked(bool @checked) { IsChecked = @checked; return this; }
        public IMenuItem SetActionView(View view) { ActionView = view; return this; }
        public void SetShowAsAction(ShowAsAction actionEnum) => ShowAsAction = actionEnum;
        public IMenuItem SetOnMenuItemClickListener(IMenuItemOnMenuItemClickListener listener) { _listener = listener; return this; }
        /// <summary>Runs the item's own listener; false when it has none or it did not handle the click.</summary>
        public bool InvokeListener() => _listener?.OnMenuItemClick(this) ?? false;
    }

    public class MenuImpl : Java.Lang.Object, IMenu
    {
        public List<MenuItem> Items { get; } = new List<MenuItem>();
        /// <summary>
        /// Items stay in the order they were added, whatever the order argument, unlike Android's
        /// menus, which sort items by their order value.
        /// </summary>
        public IMenuItem Add(int groupId, int itemId, int order, string title) { var i = new MenuItem(groupId, itemId, order, title); Items.Add(i); return i; }
        public IMenuItem Add(string title) => Add(0, 0, 0, title);
        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.ItemId == id);
        public IMenuItem GetItem(int index) => Items[index];
        public int Size() => Items.Count;
        public bool HasVisibleItems => Items.Any(i => i.IsVisible);
        public void Clear() => Items.Clear();
        public void RemoveItem(int id) => Items.RemoveAll(i => i.ItemId == id);
    }

    public class MenuInflater : Java.Lang.Object
    {
        public MenuInflater(Context context) { }
        /// <summary>
        /// Adds no items in this stub, unlike Android, which fills the menu from the menu resource.
        /// </summary>
        public void Inflate(int menuRes, IMenu menu) { }
    }

    // ---- input events ----
    public enum Keycode { Back = 4 }
    public enum KeyEventActions { Down = 0, Up = 1 }
    public enum MotionEventActions { Down = 0 }

    public class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
    }

    public class MotionEvent : Java.Lang.Object
    {
        private MotionEvent(MotionEventActions action, float x, float y) { Action = action; _x = x; _y = y; }
        private readonly float _x, _y;
        public MotionEventActions Action { get; }
        public float GetX() => _x;
        public float GetY() => _y;
        public void Recycle() { }
    }

    // ---- animation of view properties ----
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        private readonly View _view;
        private readonly List<Action> _changes = new List<Action>();
        private Action _end;

        /// <summary>
        /// The queued changes run on the view's next posted message even if Start is never called;
        /// Android instead animates the properties over frames.
        /// </summary>
        internal ViewPropertyAnimator(View view) { _view = view; view.Post(Run); }

        private ViewPropertyAnimator Add(Action a) { _changes.Add(a); return this; }
        public ViewPropertyAnimator Alpha(float value) => Add(() => _view.Alpha = value);
        public ViewPropertyAnimator TranslationX(float value) => Add(() => _view.TranslationX = value);
        public ViewPropertyAnimator TranslationY(float value) => Add(() => _view.TranslationY = value);
        public ViewPropertyAnimator X(float value) => Add(() => _view.SetX(value));
        public ViewPropertyAnimator Y(float value) => Add(() => _view.SetY(value));
        public ViewPropertyAnimator ScaleX(float value) => Add(() => _view.ScaleX = value);
        public ViewPropertyAnimator ScaleY(float value) => Add(() => _view.ScaleY = value);
        public ViewPropertyAnimator Rotation(float value) => Add(() => _view.Rotation = value);
        /// <summary>
        /// Ignored here, so no time passes between start and end values, unlike Android, where the
        /// duration sets the animation's length.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration) => this;
        public ViewPropertyAnimator SetInterpolator(Animation.ITimeInterpolator interpolator) => this;
        public ViewPropertyAnimator WithEndAction(Action action) { _end = action; return this; }
        public ViewPropertyAnimator WithEndAction(Java.Lang.IRunnable action) { _end = action.Run; return this; }
        public void Start() { }
        public void Cancel() { _changes.Clear(); _end = null; }

        /// <summary>Applies the end values at once, then the end actions (no frames are drawn).</summary>
        private void Run()
        {
            foreach (var c in _changes) c();
            _end?.Invoke();
        }
    }
}
