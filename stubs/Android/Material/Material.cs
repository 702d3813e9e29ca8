// Stands in for Android (Mono.Android / AndroidX / Material): Google.Android.Material TabLayout (tabs in a strip, selection events), AppBarLayout, FloatingActionButton, and the namespaces the app imports.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Tabs
{
    /// <summary>Tabs live as views in a strip (the first child); selecting fires the tab events.</summary>
    [Register("com/google/android/material/tabs/TabLayout", DoNotGenerateAcw = true)]
    public class TabLayout : HorizontalScrollView
    {
        private readonly List<Tab> _tabs = new List<Tab>();
        /// <summary>
        /// Nothing in this stub adds to this list, so tab changes reach other code only through the
        /// TabSelected, TabUnselected and TabReselected events. Material's TabLayout also calls
        /// listeners registered with AddOnTabSelectedListener.
        /// </summary>
        private readonly List<IOnTabSelectedListener> _listeners = new List<IOnTabSelectedListener>();
        private readonly LinearLayout _strip;
        private Tab _selected;

        public TabLayout(Context context) : this(context, null) { }
        public TabLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _strip = new LinearLayout(context);
            AddView(_strip);
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;
        public Tab NewTab() => new Tab(this);
        public Tab GetTabAt(int index) => index >= 0 && index < _tabs.Count ? _tabs[index] : null;
        public void AddTab(Tab tab) => AddTab(tab, _tabs.Count, _tabs.Count == 0);
        public void AddTab(Tab tab, bool setSelected) => AddTab(tab, _tabs.Count, setSelected);

        public void AddTab(Tab tab, int position, bool setSelected)
        {
            _tabs.Insert(position, tab);
            _strip.AddView(tab.View, position);
            if (setSelected) SelectTab(tab);
        }

        public void RemoveAllTabs()
        {
            _tabs.Clear();
            _strip.RemoveAllViews();
            _selected = null;
        }

        /// <summary>
        /// An empty body: the strip neither scrolls nor moves an indicator, while Material's
        /// TabLayout moves both to the given position and offset.
        /// </summary>
        public void SetScrollPosition(int position, float positionOffset, bool updateSelectedText) { }

        internal void SelectTab(Tab tab)
        {
            if (tab == _selected)
            {
                if (tab == null) return;
                foreach (var l in _listeners.ToList()) l.OnTabReselected(tab);
                TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                return;
            }
            var old = _selected;
            _selected = tab;
            if (old != null)
            {
                old.View.Selected = false;
                foreach (var l in _listeners.ToList()) l.OnTabUnselected(old);
                TabUnselected?.Invoke(this, new TabUnselectedEventArgs(old));
            }
            if (tab == null) return;
            tab.View.Selected = true;
            foreach (var l in _listeners.ToList()) l.OnTabSelected(tab);
            TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
        }

        [Register("com/google/android/material/tabs/TabLayout$Tab", DoNotGenerateAcw = true)]
        public class Tab : Java.Lang.Object
        {
            internal Tab(TabLayout parent)
            {
                Parent = parent;
                View = new TabView(parent.Context, this);
            }

            public TabLayout Parent { get; }
            public TabView View { get; }
            public Java.Lang.Object Tag { get; private set; }
            public string Text { get; private set; }
            public Drawable Icon { get; private set; }
            public View CustomView { get; private set; }
            public int Position => Parent._tabs.IndexOf(this);
            public bool IsSelected => Parent._selected == this;
            public Tab SetTag(Java.Lang.Object tag) { Tag = tag; return this; }
            public Tab SetText(string text) { Text = text; View.Label.Text = text; return this; }
            public Tab SetText(int resId) => SetText(Parent.Resources.GetString(resId));
            /// <summary>
            /// The icon is only stored, so the tab's view keeps showing just its label, unlike
            /// Material, where a tab shows its icon.
            /// </summary>
            public Tab SetIcon(int resId) { Icon = Parent.Resources.GetDrawable(resId); return this; }
            public Tab SetIcon(Drawable icon) { Icon = icon; return this; }
            public Tab SetCustomView(int layoutResId) => SetCustomView(LayoutInflater.From(Parent.Context).Inflate(layoutResId, View, false));

            public Tab SetCustomView(View view)
            {
                if (CustomView != null) View.RemoveView(CustomView);
                CustomView = view;
                View.Label.Visibility = view == null ? ViewStates.Visible : ViewStates.Gone;
                if (view != null) View.AddView(view);
                return this;
            }

            public void Select() => Parent.SelectTab(this);
        }

        /// <summary>The view of one tab in the strip; a tap selects the tab.</summary>
        public class TabView : LinearLayout
        {
            internal TabView(Context context, Tab tab) : base(context)
            {
                Label = new TextView(context);
                AddView(Label);
                Click += (s, e) => tab.Select();
            }

            internal TextView Label { get; }
        }

        public interface IOnTabSelectedListener : IJavaObject
        {
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
            void OnTabReselected(Tab tab);
        }

        public class TabSelectedEventArgs : EventArgs { public TabSelectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public class TabUnselectedEventArgs : EventArgs { public TabUnselectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
        public class TabReselectedEventArgs : EventArgs { public TabReselectedEventArgs(Tab tab) { Tab = tab; } public Tab Tab { get; } }
    }
}

namespace Google.Android.Material.AppBar
{
    [Register("com/google/android/material/appbar/AppBarLayout", DoNotGenerateAcw = true)]
    public class AppBarLayout : LinearLayout
    {
        public AppBarLayout(Context context) : base(context) { Orientation = global::Android.Widget.Orientation.Vertical; }
        public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = global::Android.Widget.Orientation.Vertical; }
    }
}

namespace Google.Android.Material.FloatingActionButton
{
    [Register("com/google/android/material/floatingactionbutton/FloatingActionButton", DoNotGenerateAcw = true)]
    public class FloatingActionButton : ImageButton
    {
        public FloatingActionButton(Context context) : base(context) { }
        public FloatingActionButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
        /// <summary>
        /// Show and Hide switch the visibility at once, without the scale animation that Material's
        /// FloatingActionButton plays.
        /// </summary>
        public void Show() => Visibility = ViewStates.Visible;
        public void Hide() => Visibility = ViewStates.Gone;
    }
}

namespace Google.Android.Material.Snackbar
{
    public class Snackbar : Java.Lang.Object { }
}

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetDialog : AndroidX.AppCompat.App.AppCompatDialog
    {
        public BottomSheetDialog(Context context) : base(context) { }
    }
}

namespace Google.Android.Material.TextField
{
    public class TextInputLayout : LinearLayout
    {
        public TextInputLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}

namespace Com.Google.Android.Material.Button
{
    public class MaterialButton : global::Android.Widget.Button
    {
        public MaterialButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
    }
}
