// Stands in for Android (Mono.Android / AndroidX / Material): Android.App Dialog (open dialogs kept on a stack for the host) and AlertDialog with its builder.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        /// <summary>Dialogs now showing, oldest first.</summary>
        public static readonly List<Dialog> Showing = new List<Dialog>();
        private bool _created;
        private IDialogInterfaceOnDismissListener _dismissListener;
        private IDialogInterfaceOnCancelListener _cancelListener;
        private IDialogInterfaceOnShowListener _showListener;

        public Dialog(Context context) : this(context, 0) { }
        public Dialog(Context context, int themeResId) { Context = context; ThemeResId = themeResId; Window = new Window(context); }

        public Context Context { get; }
        public int ThemeResId { get; }
        public Window Window { get; }
        public bool IsShowing { get; private set; }
        public bool Cancelable { get; private set; } = true;
        public bool CanceledOnTouchOutside { get; private set; } = true;
        public string Title { get; private set; }
        public LayoutInflater LayoutInflater => LayoutInflater.From(Context);
        public View CurrentFocus => Window.CurrentFocus;
        public event EventHandler ShowEvent;
        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler<DialogKeyEventArgs> KeyPress;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }

        public virtual void Show()
        {
            if (!_created) { _created = true; OnCreate(null); }
            Window.DecorView.Visibility = ViewStates.Visible;
            if (IsShowing) return;
            IsShowing = true;
            ViewGroup.AttachToWindow(Window.DecorView, new ViewRoot());
            lock (Showing) Showing.Add(this);
            OnStart();
            _showListener?.OnShow(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (Showing) Showing.Remove(this);
            OnStop();
            ViewGroup.DetachFromWindow(Window.DecorView);
            _dismissListener?.OnDismiss(this);
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            _cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public void Hide() => Window.DecorView.Visibility = ViewStates.Gone;

        /// <summary>Back: the key handlers first, then cancel if cancelable.</summary>
        public virtual void OnBackPressed()
        {
            if (KeyPress != null)
            {
                var e = new DialogKeyEventArgs(false, Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back));
                KeyPress(this, e);
                if (e.Handled) return;
            }
            if (Cancelable) Cancel();
        }

        public virtual void SetContentView(int layoutResID) { Window.ContentParent.RemoveAllViews(); LayoutInflater.Inflate(layoutResID, Window.ContentParent, true); }
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public View FindViewById(int id) => Window.FindViewById(id);
        public virtual void SetTitle(string title) => Title = title;
        public virtual void SetTitle(int titleId) => Title = Context.GetString(titleId);
        public virtual void SetCancelable(bool flag) => Cancelable = flag;
        public void SetCanceledOnTouchOutside(bool cancel) => CanceledOnTouchOutside = cancel;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => _dismissListener = listener;
        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => _cancelListener = listener;
    }


    /// <summary>Builds an alert's views: title, message, custom view, item list and the three buttons (android:id/button1..3).</summary>
    internal sealed class AlertContent
    {
        public string Title, Message;
        public View View;
        public string[] Items;
        public int CheckedItem = -1;
        public bool SingleChoice;
        public EventHandler<DialogClickEventArgs> ItemsHandler;
        public readonly Dictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler)> Buttons = new Dictionary<int, (string, EventHandler<DialogClickEventArgs>)>();
        public bool Cancelable = true;
        public EventHandler DismissHandler, CancelHandler;

        public static EventHandler<DialogClickEventArgs> From(IDialogInterfaceOnClickListener l) => l == null ? null : (s, e) => l.OnClick((IDialogInterface)s, e.Which);

        public void Build(Dialog dialog)
        {
            var ctx = dialog.Context;
            var root = new LinearLayout(ctx) { Orientation = Widget.Orientation.Vertical };
            if (Title != null) root.AddView(new TextView(ctx) { Id = Android.Resource.Id.Title, Text = Title });
            if (Message != null) root.AddView(new TextView(ctx) { Id = Android.Resource.Id.Message, Text = Message });
            if (View != null) { (View.Parent as ViewGroup)?.RemoveView(View); root.AddView(View); }
            if (Items != null)
            {
                var list = new ListView(ctx) { Id = Android.Resource.Id.List, ChoiceMode = SingleChoice ? ChoiceMode.Single : ChoiceMode.None };
                list.Adapter = new ArrayAdapter<string>(ctx, SingleChoice ? Android.Resource.Layout.SimpleListItemSingleChoice : Android.Resource.Layout.SelectDialogItem, Items);
                if (CheckedItem >= 0) list.SetItemChecked(CheckedItem, true);
                list.ItemClick += (s, e) =>
                {
                    ItemsHandler?.Invoke(dialog, new DialogClickEventArgs(e.Position));
                    if (!SingleChoice) dialog.Dismiss();
                };
                root.AddView(list);
            }
            var bar = new LinearLayout(ctx);
            foreach (var (which, id) in new[] { (-3, Android.Resource.Id.Button3), (-2, Android.Resource.Id.Button2), (-1, Android.Resource.Id.Button1) })
            {
                if (!Buttons.TryGetValue(which, out var b)) continue;
                var button = new Button(ctx) { Id = id, Text = b.Text };
                button.Click += (s, e) =>
                {
                    b.Handler?.Invoke(dialog, new DialogClickEventArgs(which));
                    dialog.Dismiss();
                };
                bar.AddView(button);
            }
            root.AddView(bar);
            dialog.SetContentView(root);
            dialog.SetCancelable(Cancelable);
            if (DismissHandler != null) dialog.DismissEvent += DismissHandler;
            if (CancelHandler != null) dialog.CancelEvent += CancelHandler;
        }
    }

    /// <summary>The builder calls both alert dialogs share.</summary>
    public abstract class AlertBuilderBase<TBuilder, TDialog> : Java.Lang.Object where TBuilder : AlertBuilderBase<TBuilder, TDialog> where TDialog : Dialog
    {
        internal readonly AlertContent Content = new AlertContent();
        protected AlertBuilderBase(Context context) { Context = context; }
        public Context Context { get; }
        private TBuilder Self => (TBuilder)this;
        private string S(int id) => Context.GetString(id);
        public TBuilder SetTitle(string title) { Content.Title = title; return Self; }
        public TBuilder SetTitle(int titleId) => SetTitle(S(titleId));
        public TBuilder SetMessage(string message) { Content.Message = message; return Self; }
        public TBuilder SetMessage(int messageId) => SetMessage(S(messageId));
        public TBuilder SetIcon(int iconId) => Self;
        public TBuilder SetIcon(Graphics.Drawables.Drawable icon) => Self;
        public TBuilder SetView(View view) { Content.View = view; return Self; }
        public TBuilder SetView(int layoutResId) => SetView(LayoutInflater.From(Context).Inflate(layoutResId, null));
        public TBuilder SetCancelable(bool cancelable) { Content.Cancelable = cancelable; return Self; }
        public TBuilder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { Content.Buttons[-1] = (text, handler); return Self; }
        public TBuilder SetPositiveButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetPositiveButton(S(textId), handler);
        public TBuilder SetPositiveButton(string text, IDialogInterfaceOnClickListener listener) => SetPositiveButton(text, AlertContent.From(listener));
        public TBuilder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { Content.Buttons[-2] = (text, handler); return Self; }
        public TBuilder SetNegativeButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNegativeButton(S(textId), handler);
        public TBuilder SetNegativeButton(string text, IDialogInterfaceOnClickListener listener) => SetNegativeButton(text, AlertContent.From(listener));
        public TBuilder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { Content.Buttons[-3] = (text, handler); return Self; }
        public TBuilder SetNeutralButton(int textId, EventHandler<DialogClickEventArgs> handler) => SetNeutralButton(S(textId), handler);
        public TBuilder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { Content.Items = items; Content.ItemsHandler = handler; return Self; }
        public TBuilder SetItems(string[] items, IDialogInterfaceOnClickListener listener) => SetItems(items, AlertContent.From(listener));
        public TBuilder SetSingleChoiceItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler)
        {
            Content.Items = items; Content.CheckedItem = checkedItem; Content.SingleChoice = true; Content.ItemsHandler = handler;
            return Self;
        }
        public TBuilder SetOnDismissListener(IDialogInterfaceOnDismissListener listener) { Content.DismissHandler = (s, e) => listener.OnDismiss((IDialogInterface)s); return Self; }
        public TBuilder SetOnCancelListener(IDialogInterfaceOnCancelListener listener) { Content.CancelHandler = (s, e) => listener.OnCancel((IDialogInterface)s); return Self; }
        protected abstract TDialog NewDialog();

        public TDialog Create()
        {
            var dialog = NewDialog();
            Content.Build(dialog);
            return dialog;
        }

        public TDialog Show()
        {
            var dialog = Create();
            dialog.Show();
            return dialog;
        }
    }

    public class AlertDialog : Dialog
    {
        protected AlertDialog(Context context) : base(context) { }
        protected AlertDialog(Context context, int themeResId) : base(context, themeResId) { }
        public Button GetButton(int whichButton) => AlertButtons.Find(this, whichButton);
        public ListView ListView => FindViewById<ListView>(Android.Resource.Id.List);
        public void SetMessage(string message) { if (FindViewById<TextView>(Android.Resource.Id.Message) is TextView t) t.Text = message; }

        public class Builder : AlertBuilderBase<Builder, AlertDialog>
        {
            public Builder(Context context) : base(context) { }
            public Builder(Context context, int themeResId) : base(context) { }
            protected override AlertDialog NewDialog() => new AlertDialog(Context);
        }
    }

    internal static class AlertButtons
    {
        public static Button Find(Dialog dialog, int which) =>
            dialog.FindViewById<Button>(which == -1 ? Android.Resource.Id.Button1 : which == -2 ? Android.Resource.Id.Button2 : Android.Resource.Id.Button3);
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
        public bool Indeterminate { get; set; }
        public void SetMessage(int resId) => SetMessage(Context.GetString(resId));
        public static ProgressDialog Show(Context context, string title, string message)
        {
            var d = new ProgressDialog(context);
            d.SetTitle(title);
            d.SetContentView(new TextView(context) { Id = Android.Resource.Id.Message, Text = message });
            d.Show();
            return d;
        }
    }
}
