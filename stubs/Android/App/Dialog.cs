// Stands in for Android (Mono.Android / AndroidX / Material): Android.App Dialog (open dialogs kept on a stack for the host).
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
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            lock (Showing) Showing.Remove(this);
            OnStop();
            ViewGroup.DetachFromWindow(Window.DecorView);
            // As on a device, the dismiss listeners hear of it through the main queue.
            new Handler().Post(() =>
            {
                _dismissListener?.OnDismiss(this);
                DismissEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        public virtual void Cancel()
        {
            // Cancel listeners and CancelEvent run at once on the calling thread, and again on
            // every call. Android sends the cancel message through the dialog's handler, and only
            // for the first cancel.
            _cancelListener?.OnCancel(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public void Hide() => Window.DecorView.Visibility = ViewStates.Gone;

        /// <summary>Back: the key handlers first, then cancel if cancelable.</summary>
        public virtual void OnBackPressed()
        {
            // Key handlers get a synthetic Back key-up here. Android's onBackPressed only cancels
            // when the dialog is cancelable, and its key listeners are reached through key
            // dispatch instead.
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
}
