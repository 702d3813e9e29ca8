// The host example: plays the Android device. It starts the fleet server replacement and the app, drives activity
// lifecycles and the UI thread's queue, and carries out one typed command at a time.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using Firebase.Messaging;
using Microsoft.AspNetCore.Builder;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Platforms.Android.Core;
using TalsaTix.Fleet.Data.Settings;
using Activity = Android.App.Activity;

namespace AndroidHost
{
    public sealed partial class Device : IDisposable
    {
        /// <summary>Android finds the Application, launcher and services in the app's manifest, made from the attributes in this assembly.</summary>
        public const string AppAssembly = "TalsaTix.Fleet.Droid";
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30), QuietTime = TimeSpan.FromMilliseconds(300);
        /// <summary>How long nothing must stir before the app counts as idle: a background thread may be about to post to the UI queue.</summary>
        private static readonly TimeSpan IdleTime = TimeSpan.FromMilliseconds(20);
        private const long VirtualTimeBudget = 10_000;
        private const BindingFlags AnyCtor = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        private readonly List<Activity> _stack = new List<Activity>();
        private readonly Dictionary<Activity, ActivityStartRequest> _startedBy = new Dictionary<Activity, ActivityStartRequest>();
        private readonly ConcurrentQueue<Activity> _finishing = new ConcurrentQueue<Activity>();
        private readonly List<string> _output = new List<string>();
        private SynchronizationContext _previousContext;
        private WebApplication _server;
        private Application _application;
        private Assembly _app;
        private int _toastsSeen;
        private Task[] _stale;
        private List<Notification> _notificationsSeen = new List<Notification>();
        private int _badgeSeen;
        /// <summary>The device's launcher keeps the app icon's badge count in its badge provider.</summary>
        private static readonly Android.Net.Uri LauncherBadges = Android.Net.Uri.Parse("content://com.sec.badge/apps");

        /// <summary>Every exception the app let out (the output carries one line each).</summary>
        public List<Exception> Errors { get; } = new List<Exception>();
        private Activity Top => _stack.LastOrDefault();

        /// <summary>Starts the server on <paramref name="serverUrl"/> (unless one runs already), then the app as Android does.</summary>
        public string Start(string serverUrl = FleetServer.FleetServerApp.DefaultUrl, bool startServer = true)
        {
            // What a previous run in this process left behind.
            _stale = MvxWork.Pending;
            MvxAndroidSetupSingleton.Reset();
            Looper.MainLooper.Clear();
            while (Context.PendingActivityStarts.TryDequeue(out _)) { }
            lock (Dialog.Showing) Dialog.Showing.Clear();
            lock (Toast.Shown) Toast.Shown.Clear();
            lock (NotificationManager.Posted) NotificationManager.Posted.Clear();
            lock (ContentResolver.Rows) ContentResolver.Rows.Clear();
            PopupMenu.Current?.Dismiss();
            if (startServer)
            {
                _server = FleetServer.FleetServerApp.Build(serverUrl, Path.Combine(AppContext.BaseDirectory, "seed.json"));
                _server.StartAsync().GetAwaiter().GetResult();
                serverUrl = _server.Urls.First();
            }
            _previousContext = SynchronizationContext.Current;
            EnterUiThread();
            Activity.Finished += OnActivityFinished;
            Activity.MovedTaskToBack += OnMovedTaskToBack;
            MvxWork.Unhandled += Report;

            _app = Assembly.Load(new AssemblyName(AppAssembly));
            var launcher = AppTypes<Activity>().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            PackageManager.LauncherActivityType = launcher;
            Guard(() =>
            {
                _application = (Application)Create(AppTypes<Application>().First(t => t.GetCustomAttribute<ApplicationAttribute>() != null));
                _application.PerformCreate();
                // The device's stored server setting: the app's own setting, pointed at this server.
                var settings = Mvx.IoCProvider.Resolve<IUserSettings>();
                if (settings.ServerUrl != serverUrl.TrimEnd('/'))
                    settings.ServerUrl = serverUrl;
                // Firebase hands the app's messaging service the device's token when the app first starts.
                ((FirebaseMessagingService)Create(AppTypes<FirebaseMessagingService>().First())).OnNewToken("host-device-token");
            });
            var intent = new Intent(Application.Context, launcher).SetAction(Intent.ActionMain).AddCategory(Intent.CategoryLauncher).AddFlags(ActivityFlags.NewTask);
            Context.PendingActivityStarts.Enqueue(new ActivityStartRequest(intent, null, -1));
            Settle();
            return Flush();
        }

        private IEnumerable<Type> AppTypes<T>() => _app.GetTypes().Where(t => typeof(T).IsAssignableFrom(t) && !t.IsAbstract);

        /// <summary>Android makes components through their default constructor, or the (handle, ownership) one.</summary>
        private static object Create(Type type) => type.GetConstructor(AnyCtor, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true)
            : Activator.CreateInstance(type, AnyCtor, null, new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer }, null);

        /// <summary>The calling thread is the UI thread: its queue is the main looper, and awaits on it come back to it.</summary>
        private static void EnterUiThread()
        {
            Looper.MainThreadId = System.Environment.CurrentManagedThreadId;
            if (SynchronizationContext.Current != Application.SynchronizationContext)
                SynchronizationContext.SetSynchronizationContext(Application.SynchronizationContext);
        }

        public string Run(string line)
        {
            EnterUiThread();
            var parts = (line ?? "").Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return "";
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            var args = rest.Split(' ', 2);
            switch (parts[0])
            {
                case "screen": Settle(); Say(Screen()); break;
                case "tap": Guard(() => Tap(rest)); break;
                case "type": Guard(() => TypeText(args[0], args.Length > 1 ? args[1] : "")); break;
                case "item": Guard(() => PickItem(args[0], args.Length == 2 && int.TryParse(args[1], out var n) ? n : throw new HostError("usage: item ID N"))); break;
                case "scroll": Guard(() => ScrollList(args[0], args.Length == 2 && int.TryParse(args[1], out var first) ? first : throw new HostError("usage: scroll ID N"))); break;
                case "back": Guard(Back); break;
                case "push": Guard(() => Push(rest)); break;
                case "scan": Guard(() => ZXing.Mobile.BarcodeCamera.Show(rest)); break;
                case "notification": Guard(() => OpenNotification(int.TryParse(rest, out var posted) ? posted : throw new HostError("usage: notification N"))); break;
                case "quit": return "";
                default: Say("error: unknown command: " + parts[0]); break;
            }
            Settle();
            return Flush();
        }

        /// <summary>Runs activity starts and finishes, the UI queue and view-model work until all are idle
        /// (work that has not moved for <paramref name="quietTime"/> waits on the user).</summary>
        private void Settle(TimeSpan? quietTime = null)
        {
            var clock = Stopwatch.StartNew();
            var quiet = Stopwatch.StartNew();
            var virtualEnd = Looper.MainLooper.Now + VirtualTimeBudget;
            var pending = -1;
            while (clock.Elapsed < Timeout)
            {
                var busy = RunActivityManager();
                Guard(() => busy |= Looper.MainLooper.RunUntilIdle(Math.Max(0, virtualEnd - Looper.MainLooper.Now)) > 0);
                var tasks = MvxWork.Pending.Except(_stale).ToArray();
                var background = Network.InFlight + ThreadPool.PendingWorkItemCount > 0;
                if (busy || background || tasks.Length != pending) quiet.Restart();
                pending = tasks.Length;
                if (busy || !Context.PendingActivityStarts.IsEmpty || !_finishing.IsEmpty) continue;
                // Work still pending with nothing queued and no request out waits on the user (an open alert).
                if (tasks.Length == 0 && !background && quiet.Elapsed > IdleTime || quiet.Elapsed > (quietTime ?? QuietTime)) break;
                Task.WaitAny(tasks.Append(Task.Delay(10)).ToArray());
            }
            if (clock.Elapsed >= Timeout) Say("error: the app was still busy after " + Timeout.TotalSeconds + " s");
            lock (Toast.Shown)
            {
                foreach (var toast in Toast.Shown.Skip(_toastsSeen)) Say("Toast \"" + Escape(toast.Text) + "\"");
                _toastsSeen = Toast.Shown.Count;
            }
            lock (NotificationManager.Posted)
            {
                foreach (var n in NotificationManager.Posted.Values.Except(_notificationsSeen)) Say("Notification \"" + Escape(n.Title) + "\" \"" + Escape(n.Text) + "\"");
                _notificationsSeen = NotificationManager.Posted.Values.ToList();
            }
            if (ContentResolver.Find(LauncherBadges).FirstOrDefault()?.Values["badgecount"] is int badge && badge != _badgeSeen)
                Say("App icon badge " + (_badgeSeen = badge));
        }

        private string Flush()
        {
            lock (_output)
            {
                var text = string.Join("\n", _output);
                _output.Clear();
                return text;
            }
        }

        private void Say(string line)
        {
            lock (_output) _output.Add(line);
        }

        private void Guard(Action action)
        {
            try { action(); }
            catch (HostError e) { Say("error: " + e.Message); }
            catch (Exception e) { Report(e); }
        }

        private void Report(Exception e)
        {
            if (e is TargetInvocationException { InnerException: { } inner }) e = inner;
            lock (Errors) Errors.Add(e);
            Say("error: " + e.GetType().Name + ": " + Escape(e.Message));
        }

        private sealed class HostError(string message) : Exception(message);

        // ---- the activity manager ----

        private void OnActivityFinished(object sender, EventArgs e) => _finishing.Enqueue((Activity)sender);
        private void OnMovedTaskToBack(object sender, EventArgs e) => Say("Task moved to back: " + sender.GetType().Name + " stays in memory, the device shows its home screen");
        private bool RunActivityManager()
        {
            var any = false;
            while (true)
            {
                if (Context.PendingActivityStarts.TryDequeue(out var request)) Guard(() => Launch(request));
                else if (_finishing.TryDequeue(out var activity)) Guard(() => Destroy(activity));
                else return any;
                any = true;
            }
        }

        private void Launch(ActivityStartRequest request)
        {
            var intent = request.Intent;
            var type = intent.Component?.Type;
            if (type == null || !typeof(Activity).IsAssignableFrom(type))
            {
                var picture = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Gallery")).Order().FirstOrDefault();
                if (intent.Action == Intent.ActionPick && picture != null)
                {
                    // The gallery app: the user picks the first of the device's pictures.
                    Say("Gallery picked " + Path.GetFileName(picture));
                    request.Caller?.DispatchActivityResult(request.RequestCode, Result.Ok, new Intent(intent.Action, Android.Net.Uri.Parse(new Uri(picture).AbsoluteUri)));
                    return;
                }
                if (intent.Action == Android.Provider.MediaStore.ActionImageCapture && picture != null && intent.Extras?.Get(Android.Provider.MediaStore.ExtraOutput) is Android.Net.Uri output)
                {
                    // The camera app: the picture it takes is that same first picture, written where the app asked.
                    Directory.CreateDirectory(Path.GetDirectoryName(output.Path));
                    File.Copy(picture, output.Path, true);
                    Say("Camera took " + Path.GetFileName(picture));
                    request.Caller?.DispatchActivityResult(request.RequestCode, Result.Ok, null);
                    return;
                }
                Say("Intent " + (intent.Action ?? intent.Component?.ClassName) + " " + intent.Data);
                return;
            }
            var top = Top;
            if (type.GetCustomAttribute<ActivityAttribute>()?.LaunchMode == LaunchMode.SingleTop && top?.GetType() == type && !top.IsFinishing)
            {
                top.PerformNewIntent(intent);
                return;
            }
            var cleared = intent.Flags.HasFlag(ActivityFlags.NewTask | ActivityFlags.ClearTask) ? _stack.ToList()
                : intent.Flags.HasFlag(ActivityFlags.ClearTop) ? _stack.SkipWhile(a => a.GetType() != type).ToList() : new List<Activity>();
            Say("Activity " + type.Name);
            if (top?.LifecycleState == 3) top.PerformPause();
            var activity = (Activity)Create(type);
            activity.Attach(_application, intent);
            _stack.Add(activity);
            _startedBy[activity] = request;
            activity.PerformCreate(null);
            if (!activity.IsFinishing)
            {
                activity.PerformStart();
                activity.PerformResume();
            }
            if (top?.LifecycleState == 2) top.PerformStop();
            if (top != null && top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true) cleared.Add(top);
            foreach (var old in cleared.Where(a => !a.IsFinishing)) old.Finish();
        }

        /// <summary>Takes a finished activity down; when it was on top, the one below comes back (with its result).</summary>
        private void Destroy(Activity activity)
        {
            var index = _stack.IndexOf(activity);
            if (index < 0) return;
            if (activity.LifecycleState == 3) activity.PerformPause();
            _stack.RemoveAt(index);
            _startedBy.Remove(activity, out var request);
            if (request?.Caller != null && request.RequestCode >= 0 && _stack.Contains(request.Caller))
                request.Caller.DispatchActivityResult(request.RequestCode, activity.ResultCode, activity.ResultData);
            if (index == _stack.Count && Top is Activity below)
            {
                if (below.LifecycleState == 1) below.PerformRestart();
                below.PerformResume();
            }
            TakeDown(activity);
        }

        private static void TakeDown(Activity activity)
        {
            if (activity.LifecycleState == 3) activity.PerformPause();
            if (activity.LifecycleState == 2) activity.PerformStop();
            activity.PerformDestroy();
        }

        /// <summary>As Firebase delivers a push: to the app's messaging service, on a worker thread.</summary>
        private void Push(string args)
        {
            var data = new Dictionary<string, string>();
            string key = null;
            foreach (var token in args.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            {
                var eq = token.IndexOf('=');
                if (eq > 0 && token.Take(eq).All(c => char.IsLetterOrDigit(c) || c == '_')) data[key = token.Substring(0, eq)] = token.Substring(eq + 1);
                else if (key != null) data[key] += " " + token;
                else throw new HostError("usage: push KEY=VALUE ...");
            }
            // The server keeps the new notification the message tells of ("args": its fields as JSON), then sends it.
            if (_server != null && data.TryGetValue("args", out var notification))
                FleetServer.FleetServerApp.AddNotification(notification);
            var service = (FirebaseMessagingService)Create(AppTypes<FirebaseMessagingService>().First());
            service.OnCreate();
            MvxWork.Forget(Task.Run(() =>
            {
                service.OnMessageReceived(new RemoteMessage(data));
                service.OnDestroy();
            }));
        }

        /// <summary>A tap on notification N (from 0) of the device's panel: its content intent is sent.</summary>
        private static void OpenNotification(int n)
        {
            Notification notification;
            lock (NotificationManager.Posted) notification = NotificationManager.Posted.Values.ElementAtOrDefault(n);
            (notification ?? throw new HostError("no notification " + n)).ContentIntent?.Send();
        }

        public void Dispose()
        {
            Activity.Finished -= OnActivityFinished;
            Activity.MovedTaskToBack -= OnMovedTaskToBack;
            MvxWork.Unhandled -= Report;
            // The process ends: every activity goes down, none comes back.
            foreach (var a in Enumerable.Reverse(_stack)) Guard(() => TakeDown(a));
            _stack.Clear();
            // Work still running would go on in the next start of the app in this process: let it end first.
            Settle(TimeSpan.FromSeconds(2));
            SynchronizationContext.SetSynchronizationContext(_previousContext);
            _server?.DisposeAsync().AsTask().GetAwaiter().GetResult();
            Looper.MainLooper.Clear();
        }

        /// <summary>The device's network: the app's HTTP requests in flight, seen through HttpClient's diagnostic events.</summary>
        private sealed class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            private static int _inFlight;
            private static readonly IDisposable Subscription = DiagnosticListener.AllListeners.Subscribe(new Network());
            public static int InFlight => Subscription == null ? 0 : Volatile.Read(ref _inFlight);

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this, (name, a, b) => true);
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref _inFlight);
                else if (e.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref _inFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception e) { }
        }
    }
}
