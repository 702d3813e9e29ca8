// Stands in for Android (Mono.Android / AndroidX / Material): AndroidX.AppCompat App (AppCompatActivity, ActionBar, AlertDialog) and Widget (Toolbar, LinearLayoutCompat, PopupMenu, AppCompat views).
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : FragmentActivity
    {
        private ActionBar _actionBar;
        public AppCompatActivity() { }
        protected AppCompatActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ActionBar SupportActionBar => _actionBar;
        public void SetSupportActionBar(Widget.Toolbar toolbar) => _actionBar = toolbar == null ? null : new ToolbarActionBar(toolbar, this);
        /// <summary>
        /// Always goes back and returns true, unlike AppCompat, which navigates to the parent
        /// activity and returns false when there is none.
        /// </summary>
        public virtual bool OnSupportNavigateUp() { OnBackPressed(); return true; }

        /// <summary>
        /// Each visible menu item becomes a text button on the toolbar, with no icons and no
        /// overflow menu, unlike AppCompat's toolbar menu.
        /// </summary>
        public override void InvalidateOptionsMenu()
        {
            base.InvalidateOptionsMenu();
            (_actionBar as ToolbarActionBar)?.ShowItems(OptionsMenu);
        }

        /// <summary>The toolbar's navigation button acts as Home in the options menu.</summary>
        private sealed class ToolbarActionBar : ActionBar
        {
            private readonly Widget.Toolbar _toolbar;
            private readonly AppCompatActivity _activity;
            private readonly List<View> _items = new List<View>();
            public ToolbarActionBar(Widget.Toolbar toolbar, AppCompatActivity activity)
            {
                _toolbar = toolbar;
                _activity = activity;
                toolbar.NavigationClick += (s, e) =>
                {
                    if (!HomeAsUp) return;
                    if (!activity.PerformOptionsItemSelected(new MenuItem(0, Android.Resource.Id.Home, 0, null))) activity.OnSupportNavigateUp();
                };
            }
            /// <summary>The options menu's visible items as action buttons on the toolbar, after its own views.</summary>
            public void ShowItems(MenuImpl menu)
            {
                foreach (var old in _items) _toolbar.RemoveView(old);
                _items.Clear();
                foreach (var item in menu?.Items ?? new List<MenuItem>())
                {
                    if (!item.IsVisible) continue;
                    var button = new TextView(_toolbar.Context) { Id = item.ItemId, Text = item.TitleFormatted, Enabled = item.IsEnabled };
                    button.Click += (s, e) => _activity.PerformOptionsItemSelected(item);
                    _items.Add(button);
                    _toolbar.AddView(button);
                }
            }

            public override string Title { get => _toolbar.Title; set => _toolbar.Title = value; }
            /// <summary>
            /// The toolbar's first child counts as the custom view, whereas AppCompat returns the
            /// view given to SetCustomView, or null.
            /// </summary>
            public override View CustomView => _toolbar.ChildCount > 0 ? _toolbar.GetChildAt(0) : null;
            public override bool IsShowing => _toolbar.Visibility == ViewStates.Visible;
            public override void Show() => _toolbar.Visibility = ViewStates.Visible;
            public override void Hide() => _toolbar.Visibility = ViewStates.Gone;
        }
    }

    public abstract class ActionBar : Java.Lang.Object
    {
        public abstract string Title { get; set; }
        public string Subtitle { get; set; }
        public abstract View CustomView { get; }
        public abstract bool IsShowing { get; }
        public abstract void Show();
        public abstract void Hide();
        public bool HomeAsUp { get; private set; }
        public bool ShowTitle { get; private set; } = true;
        public float Elevation { get; set; }
        public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp) => HomeAsUp = showHomeAsUp;
        /// <summary>
        /// This setter, the up-indicator setters and the background setter below ignore their
        /// arguments, while AppCompat applies them to the bar.
        /// </summary>
        public void SetDisplayShowHomeEnabled(bool showHome) { }
        public void SetDisplayShowTitleEnabled(bool showTitle) => ShowTitle = showTitle;
        public void SetHomeAsUpIndicator(int resId) { }
        public void SetHomeAsUpIndicator(Drawable indicator) { }
        public void SetBackgroundDrawable(Drawable d) { }
    }

    public class AppCompatDialog : Dialog
    {
        public AppCompatDialog(Context context) : base(context) { }
        public AppCompatDialog(Context context, int theme) : base(context, theme) { }
    }

    /// <summary>An alert: title, message, custom view and the buttons android:id/button1 (positive), button2 (negative), button3 (neutral); a button click runs its handler and dismisses.</summary>
    public class AlertDialog : AppCompatDialog
    {
        private AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            private readonly Context _context;
            private string _title, _message;
            private View _view;
            private bool _cancelable = true;
            private readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
            public Builder(Context context) { _context = context; }
            public Builder SetTitle(string title) { _title = title; return this; }
            public Builder SetMessage(string message) { _message = message; return this; }
            public Builder SetView(View view) { _view = view; return this; }
            public Builder SetCancelable(bool cancelable) { _cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons[-1] = (text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons[-2] = (text, handler); return this; }
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { _buttons[-3] = (text, handler); return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(_context);
                var root = new LinearLayout(_context) { Orientation = Orientation.Vertical };
                if (_title != null) root.AddView(new TextView(_context) { Id = Android.Resource.Id.Title, Text = _title });
                if (_message != null) root.AddView(new TextView(_context) { Id = Android.Resource.Id.Message, Text = _message });
                if (_view != null) root.AddView(_view);
                var bar = new LinearLayout(_context);
                foreach (var (which, b) in _buttons)
                {
                    var button = new Button(_context) { Id = which == -1 ? Android.Resource.Id.Button1 : which == -2 ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3, Text = b.Text };
                    button.Click += (s, e) => { b.Handler?.Invoke(dialog, new DialogClickEventArgs(which)); dialog.Dismiss(); };
                    bar.AddView(button);
                }
                root.AddView(bar);
                dialog.SetContentView(root);
                dialog.SetCancelable(_cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        private IOnMenuItemClickListener _menuListener;

        public Toolbar(Context context) : base(context) { }
        public Toolbar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Title = Resources.ResolveValue(attrs?.GetAttributeValue(null, "title"));
        }

        public string Title { get; set; }
        public string Subtitle { get; set; }
        public void SetTitle(int resId) => Title = Resources.GetString(resId);
        public Drawable NavigationIcon { get; set; }
        public IMenu Menu { get; } = new MenuImpl();
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _menuListener = listener;
        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        /// <summary>Acts as a tap on the navigation (up) button.</summary>
        public void PerformNavigationClick()
        {
            NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));
        }

        /// <summary>Acts as a tap on menu item N.</summary>
        public bool PerformMenuItemClick(int index)
        {
            var item = Menu.GetItem(index);
            var handled = ((MenuItem)item).InvokeListener() || (_menuListener?.OnMenuItemClick(item) ?? false);
            if (MenuItemClick != null) { MenuItemClick(this, new MenuItemClickEventArgs(true, item)); handled = true; }
            return handled;
        }

        public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new LayoutParams(Context, attrs);

        public interface IOnMenuItemClickListener : IJavaObject { bool OnMenuItemClick(IMenuItem item); }

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View view) { View = view; }
            public View View { get; }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public new class LayoutParams : ActionBar.LayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height, gravity) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(new ViewGroup.LayoutParams(c, attrs)) { }
        }
    }

    public class LinearLayoutCompat : LinearLayout
    {
        public LinearLayoutCompat(Context context) : base(context) { }
        public LinearLayoutCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public LinearLayoutCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatTextView : TextView
    {
        public AppCompatTextView(Context context) : base(context) { }
        public AppCompatTextView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatEditText : EditText
    {
        public AppCompatEditText(Context context) : base(context) { }
        public AppCompatEditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatEditText(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatButton : Button
    {
        public AppCompatButton(Context context) : base(context) { }
        public AppCompatButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatButton(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatImageView : ImageView
    {
        public AppCompatImageView(Context context) : base(context) { }
        public AppCompatImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public AppCompatImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
    }

    public class AppCompatImageButton : ImageButton
    {
        public AppCompatImageButton(Context context) : base(context) { }
        public AppCompatImageButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatCheckBox : CheckBox
    {
        public AppCompatCheckBox(Context context) : base(context) { }
        public AppCompatCheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class SwitchCompat : CompoundButton
    {
        public SwitchCompat(Context context) : base(context) { }
        public SwitchCompat(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }

    public class AppCompatSpinner : Spinner
    {
        public AppCompatSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected AppCompatSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class PopupMenu : Java.Lang.Object
    {
        /// <summary>The menu now open, if any (for hosts).</summary>
        public static PopupMenu Current { get; private set; }
        private IOnMenuItemClickListener _listener;
        public PopupMenu(Context context, View anchor) { Anchor = anchor; }
        /// <summary>
        /// The gravity argument is ignored here, unlike Android, which uses it to place the popup
        /// against its anchor.
        /// </summary>
        public PopupMenu(Context context, View anchor, GravityFlags gravity) : this(context, anchor) { }
        public View Anchor { get; }
        public int Gravity { get; set; }
        public IMenu Menu { get; } = new MenuImpl();
        public MenuInflater MenuInflater => new MenuInflater(null);
        /// <summary>
        /// Inflates nothing, so Menu stays empty unless items are added in code, unlike Android,
        /// which adds the resource's items.
        /// </summary>
        public void Inflate(int menuRes) { }
        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => _listener = listener;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;
        /// <summary>
        /// Only records this menu as Current and draws nothing, unlike Android, which shows a popup
        /// by the anchor.
        /// </summary>
        public void Show() => Current = this;
        public void Dismiss() { if (Current == this) Current = null; DismissEvent?.Invoke(this, new DismissEventArgs(this)); }

        /// <summary>Picks item N as a tap on it would, then closes the menu.</summary>
        public bool PerformItemClick(int index)
        {
            var item = Menu.GetItem(index);
            var handled = ((MenuItem)item).InvokeListener() || (_listener?.OnMenuItemClick(item) ?? false);
            if (MenuItemClick != null) { MenuItemClick(this, new MenuItemClickEventArgs(true, item)); handled = true; }
            Dismiss();
            return handled;
        }

        public interface IOnMenuItemClickListener : IJavaObject { bool OnMenuItemClick(IMenuItem item); }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu) { Menu = menu; }
            public PopupMenu Menu { get; }
        }
    }
}
