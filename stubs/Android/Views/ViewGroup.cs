// Stands in for Android (Mono.Android / AndroidX / Material): Android.Views ViewGroup with its children and layout params.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public abstract class ViewGroup : View, IViewParent, IViewManager
    {
        private readonly List<View> _children = new List<View>();

        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }
        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ChildCount => _children.Count;
        public View GetChildAt(int index) => index >= 0 && index < _children.Count ? _children[index] : null;
        public int IndexOfChild(View child) => _children.IndexOf(child);
        public IReadOnlyList<View> Children => _children;
        public bool ClipToPadding { get; set; } = true;
        public void SetClipToPadding(bool clipToPadding) => ClipToPadding = clipToPadding;
        public DescendantFocusability DescendantFocusability { get; set; }
        public Android.Animation.LayoutTransition LayoutTransition { get; set; }
        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;

        public virtual void AddView(View child) => AddView(child, -1);
        public virtual void AddView(View child, int index) => AddView(child, index, child.LayoutParameters ?? GenerateDefaultLayoutParams());
        public virtual void AddView(View child, int width, int height) => AddView(child, -1, new LayoutParams(width, height));
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);

        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null) throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (!CheckLayoutParams(@params)) @params = GenerateLayoutParams(@params);
            child.LayoutParameters = @params;
            child.Parent = this;
            // An index past the end appends here, where Android throws IndexOutOfBoundsException.
            if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
            OnViewAdded(child);
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
            if (IsAttachedToWindow) Dispatch(child, true);
        }

        public virtual void RemoveView(View view)
        {
            var index = _children.IndexOf(view);
            if (index >= 0) RemoveViewAt(index);
        }

        public virtual void RemoveViewAt(int index)
        {
            var child = _children[index];
            var attached = IsAttachedToWindow;
            if (child.FindFocus() != null || (child is ViewGroup g && g.FindFocusedChild() != null)) (child.FindFocus() ?? ((ViewGroup)child).FindFocusedChild()).ClearFocus();
            _children.RemoveAt(index);
            child.Parent = null;
            OnViewRemoved(child);
            ChildViewRemoved?.Invoke(this, new ChildViewRemovedEventArgs(this, child));
            if (attached) Dispatch(child, false);
        }

        public virtual void RemoveAllViews() { while (_children.Count > 0) RemoveViewAt(_children.Count - 1); }
        public virtual void OnViewAdded(View child) { }
        public virtual void OnViewRemoved(View child) { }
        public void UpdateViewLayout(View view, LayoutParams @params) => view.LayoutParameters = @params;
        /// <summary>
        /// Android records the flag and passes it up to the parent; here the call does nothing.
        /// </summary>
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept) { }
        public override bool HasFocus => base.HasFocus || FindFocusedChild() != null;
        public override void ClearFocus() { base.ClearFocus(); FindFocusedChild()?.ClearFocus(); }

        internal View FindFocusedChild()
        {
            foreach (var c in _children)
            {
                if (c.IsFocused) return c;
                if (c is ViewGroup g && g.FindFocusedChild() is View f) return f;
            }
            return null;
        }

        private static void Dispatch(View view, bool attached)
        {
            if (attached) view.DispatchAttached(); else view.DispatchDetached();
            if (view is ViewGroup g) foreach (var c in g._children.ToList()) Dispatch(c, attached);
        }

        /// <summary>Marks a view tree as shown in a window (or no longer), calling the attach callbacks.</summary>
        public static void AttachToWindow(View root, ViewRoot window)
        {
            root.Parent = window;
            Dispatch(root, true);
        }

        public static void DetachFromWindow(View root)
        {
            if (!(root.Parent is ViewRoot)) return;
            Dispatch(root, false);
            root.Parent = null;
        }

        protected internal override View FindViewTraversal(int id)
        {
            if (id == NoId) return null;
            if (Id == id) return this;
            foreach (var c in _children) if (c.FindViewTraversal(id) is View v) return v;
            return null;
        }

        protected internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (base.FindViewWithTagTraversal(tag) is View self) return self;
            foreach (var c in _children) if (c.FindViewWithTagTraversal(tag) is View v) return v;
            return null;
        }

        /// <summary>
        /// Android declares OnLayout abstract, so every layout must position its children; here the
        /// empty body lets a subclass skip it.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b) { }
        protected virtual LayoutParams GenerateDefaultLayoutParams() => new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        /// <summary>
        /// Android returns plain ViewGroup.LayoutParams here, not MarginLayoutParams.
        /// </summary>
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs) => new MarginLayoutParams(Context, attrs);
        /// <summary>A layout converts params of another class into its own when a child is added.</summary>
        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null;
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p) => p;

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) { Width = source.Width; Height = source.Height; }

            public LayoutParams(Context context, IAttributeSet attrs)
            {
                // A missing layout_width or layout_height gives WrapContent here, where Android
                // throws.
                int Dim(string name) => attrs?.GetAttributeValue(XmlAttributeSet.AndroidNamespace, name) is string s
                    ? s switch { "match_parent" or "fill_parent" => MatchParent, "wrap_content" => WrapContent, _ => (int)Content.Res.Resources.ParseDimension(Content.Res.Resources.System.ResolveValue(s), Content.Res.Resources.System.DisplayMetrics) }
                    : WrapContent;
                Width = Dim("layout_width");
                Height = Dim("layout_height");
            }

            public int Width { get; set; }
            public int Height { get; set; }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            public MarginLayoutParams(Context context, IAttributeSet attrs) : base(context, attrs) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public void SetMargins(int left, int top, int right, int bottom) { LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom; }
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }

        public class ChildViewRemovedEventArgs : EventArgs
        {
            public ChildViewRemovedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }
    }

    public enum DescendantFocusability { BeforeDescendants = 131072 }

    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
    }
}
