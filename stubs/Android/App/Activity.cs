// Stands in for Android (Mono.Android / AndroidX / Material): Android.App Activity (lifecycle driven by a host through Perform* calls) and Application.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public enum Result { Canceled = 0, Ok = -1 }

    public class Activity : ContextThemeWrapper
    {
        private Window _window;
        private Intent _intent;

        public Activity() { }
        protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>Called by the host before PerformCreate: gives the activity its application and intent.</summary>
        public void Attach(Application application, Intent intent)
        {
            AttachBaseContext(application);
            _intent = intent;
        }

        public override Context BaseContext => base.BaseContext ?? Application;
        public override Context ApplicationContext => Application;
        public Application Application => base.BaseContext as Application ?? App.Application.Current;
        public virtual Intent Intent { get => _intent ??= new Intent(); set => _intent = value; }
        public Window Window => _window ??= new Window(this);
        public IWindowManager WindowManager => (IWindowManager)GetSystemService(WindowService);
        public LayoutInflater LayoutInflater => LayoutInflater.From(this);
        public virtual MenuInflater MenuInflater => new MenuInflater(this);
        public View CurrentFocus => Window.CurrentFocus;
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public string Title { get; set; }
        public void SetTitle(int titleId) => Title = GetString(titleId);
        public bool IsFinishing { get; private set; }
        public bool IsDestroyed { get; private set; }
        public ComponentName ComponentName => new ComponentName(this, GetType());
        /// <summary>
        /// Always null, where Android returns the action bar that the window's theme provides.
        /// </summary>
        public virtual ActionBar ActionBar => null;
        /// <summary>The fragment manager of a FragmentActivity (the framework's own manager is not kept apart).</summary>
        public AndroidX.Fragment.App.FragmentManager FragmentManager => (this as AndroidX.Fragment.App.FragmentActivity)?.SupportFragmentManager;
        public Result ResultCode { get; private set; } = Result.Canceled;
        public Intent ResultData { get; private set; }
        /// <summary>Lifecycle state reached: 0 none, 1 created, 2 started, 3 resumed; -1 destroyed.</summary>
        public int LifecycleState { get; private set; }
        /// <summary>The options menu as last built by OnCreateOptionsMenu.</summary>
        public MenuImpl OptionsMenu { get; private set; }

        public override Java.Lang.Object GetSystemService(string name) => base.GetSystemService(name);

        // ---- host drivers ----
        public void PerformCreate(Bundle savedInstanceState)
        {
            ViewGroup.AttachToWindow(Window.DecorView, new ViewRoot());
            LifecycleState = 1;
            OnCreate(savedInstanceState);
            OnPostCreate(savedInstanceState);
        }

        public void PerformStart() { LifecycleState = 2; OnStart(); }
        public void PerformRestart() { OnRestart(); PerformStart(); }
        public void PerformResume() { LifecycleState = 3; OnResume(); OnPostResume(); InvalidateOptionsMenu(); }
        public void PerformPause() { LifecycleState = 2; OnPause(); }
        public void PerformStop() { LifecycleState = 1; OnStop(); }
        public void PerformDestroy() { LifecycleState = -1; IsDestroyed = true; OnDestroy(); ViewGroup.DetachFromWindow(Window.DecorView); }
        public void PerformNewIntent(Intent intent) => OnNewIntent(intent);
        public void PerformSaveInstanceState(Bundle outState) => OnSaveInstanceState(outState);
        public void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        // ---- lifecycle ----
        protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        protected virtual void OnPostCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));
        protected virtual void OnRestart() { }
        protected virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));
        protected virtual void OnPostResume() { }
        protected virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));
        protected virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));
        protected virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));
        protected virtual void OnNewIntent(Intent intent) { }
        protected virtual void OnSaveInstanceState(Bundle outState) => Application?.Dispatch(c => c.OnActivitySaveInstanceState(this, outState));
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnContentChanged() { }

        /// <summary>What pressing back does: finish unless overridden.</summary>
        public virtual void OnBackPressed() => Finish();
        public virtual bool OnKeyDown(Keycode keyCode, KeyEvent e)
        {
            // Back finishes on the key press itself, and releases are dropped by DispatchKeyEvent,
            // where Android tracks the press and calls OnBackPressed when the key is released.
            if (keyCode == Keycode.Back) { OnBackPressed(); return true; }
            return false;
        }
        public virtual bool DispatchKeyEvent(KeyEvent e) => e.Action == KeyEventActions.Down && OnKeyDown(e.KeyCode, e);
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public virtual void Finish() { IsFinishing = true; Finished?.Invoke(this, EventArgs.Empty); }
        /// <summary>
        /// Finishes only this activity, where Android also finishes the activities below it in the
        /// task that share its affinity.
        /// </summary>
        public void FinishAffinity() => Finish();
        /// <summary>
        /// Always reports success, where Android returns false when nonRoot is false and this
        /// activity is not the root of its task.
        /// </summary>
        public bool MoveTaskToBack(bool nonRoot) { MovedTaskToBack?.Invoke(this, EventArgs.Empty); return true; }
        /// <summary>Raised when the activity asks to finish; the host then takes it down.</summary>
        public static event EventHandler Finished;
        /// <summary>Raised when the activity sends its task to the background (the device shows its home screen).</summary>
        public static event EventHandler MovedTaskToBack;

        // ---- content ----
        public virtual void SetContentView(int layoutResID)
        {
            Window.ContentParent.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.ContentParent, true);
            OnContentChanged();
        }

        public virtual void SetContentView(View view) { Window.SetContentView(view); OnContentChanged(); }
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) { Window.SetContentView(view, @params); OnContentChanged(); }
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);
        public View FindViewById(int id) => Window.FindViewById(id);

        // ---- menus ----
        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;
        public virtual bool OnPrepareOptionsMenu(IMenu menu) => true;
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual void InvalidateOptionsMenu()
        {
            var menu = new MenuImpl();
            if (OnCreateOptionsMenu(menu) && OnPrepareOptionsMenu(menu)) OptionsMenu = menu;
        }

        // ---- other activities, results, permissions ----
        public virtual void StartActivityForResult(Intent intent, int requestCode) => PendingActivityStarts.Enqueue(new ActivityStartRequest(intent, this, requestCode));
        public void StartActivityForResult(Type activityType, int requestCode) => StartActivityForResult(new Intent(this, activityType), requestCode);
        public void SetResult(Result resultCode) => ResultCode = resultCode;
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        /// <summary>
        /// No dialog is shown and every permission is granted, with the result posted to the main
        /// looper, where Android asks the user and may report denials.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode) =>
            Handler.Post(() => OnRequestPermissionsResult(requestCode, permissions, Array.ConvertAll(permissions, p => Permission.Granted)));
        /// <summary>
        /// Every permission reads as granted and no rationale is ever asked for, where Android
        /// reports the actual grant state and may ask for a rationale.
        /// </summary>
        public Permission CheckSelfPermission(string permission) => Permission.Granted;
        public bool ShouldShowRequestPermissionRationale(string permission) => false;
        private static Handler Handler => new Handler(Looper.MainLooper);

        /// <summary>Runs at once on the UI thread, else queues it there.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread) action();
            else Handler.Post(action);
        }

        public void RunOnUiThread(Java.Lang.IRunnable action) => RunOnUiThread(action.Run);
    }

    public class Application : ContextWrapper
    {
        private static Application _current;
        private readonly List<IActivityLifecycleCallbacks> _callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() : base(null) { _current ??= this; }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _current ??= this; }

        /// <summary>The running application (the first one made, or a plain one when none was).</summary>
        public static Application Current => _current ??= new Application();
        public static Context Context => Current;
        public static SynchronizationContext SynchronizationContext { get; } = new LooperSynchronizationContext(Looper.MainLooper);
        public override Context ApplicationContext => this;
        public override Context BaseContext => this;

        /// <summary>Called by the host once: makes this the current application and runs OnCreate.</summary>
        public void PerformCreate()
        {
            _current = this;
            OnCreate();
        }

        public virtual void OnCreate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (_callbacks) _callbacks.Add(callback); }

        internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            IActivityLifecycleCallbacks[] all;
            lock (_callbacks) all = _callbacks.ToArray();
            foreach (var c in all) call(c);
        }

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityStarted(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityStopped(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityDestroyed(Activity activity);
        }
    }

    /// <summary>Posts continuations onto the main looper's queue.</summary>
    public sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;
        public LooperSynchronizationContext(Looper looper) { _looper = looper; }
        public override void Post(SendOrPostCallback d, object state) => new Handler(_looper).Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (_looper.IsCurrentThread) { d(state); return; }
            using var done = new ManualResetEventSlim();
            Post(s => { try { d(s); } finally { done.Set(); } }, state);
            done.Wait();
        }
        public override SynchronizationContext CreateCopy() => this;
    }

    public abstract class ActionBar : Java.Lang.Object
    {
        public class LayoutParams : ViewGroup.MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(int width, int height, GravityFlags gravity) : base(width, height) { Gravity = gravity; }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public GravityFlags Gravity { get; set; }
        }
    }
}

namespace Android.Content
{
    /// <summary>An activity start asked for by StartActivity(ForResult); the host takes these in order.</summary>
    public sealed class ActivityStartRequest
    {
        public ActivityStartRequest(Intent intent, App.Activity caller, int requestCode) { Intent = intent; Caller = caller; RequestCode = requestCode; }
        public Intent Intent { get; }
        public App.Activity Caller { get; }
        public int RequestCode { get; }
    }
}
