// Stands in for Android (Mono.Android / AndroidX / Material): Android.OS Bundle, Looper (the UI thread's queue), Handler, Build, Vibrator.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Bundle : Java.Lang.Object, IParcelable
    {
        private readonly Dictionary<string, object> _map = new Dictionary<string, object>();

        public Bundle() { }
        public Bundle(Bundle other) { PutAll(other); }

        public int Size() => _map.Count;
        public bool IsEmpty => _map.Count == 0;
        public ICollection<string> KeySet() => _map.Keys.ToList();
        public bool ContainsKey(string key) => _map.ContainsKey(key);
        public object Get(string key) => _map.TryGetValue(key, out var v) ? v : null;
        public void Put(string key, object value) => _map[key] = value;
        public void Remove(string key) => _map.Remove(key);
        public void Clear() => _map.Clear();
        public void PutAll(Bundle other) { if (other != null) foreach (var kv in other._map) _map[kv.Key] = kv.Value; }

        private T Read<T>(string key, T def) => _map.TryGetValue(key, out var v) && v is T t ? t : def;
        public void PutString(string key, string value) => _map[key] = value;
        public void PutInt(string key, int value) => _map[key] = value;
        public void PutLong(string key, long value) => _map[key] = value;
        public void PutBoolean(string key, bool value) => _map[key] = value;
        public void PutDouble(string key, double value) => _map[key] = value;
        public void PutBundle(string key, Bundle value) => _map[key] = value;
        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string def) => Read(key, def);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int def) => Read(key, def);
        public long GetLong(string key) => Read(key, 0L);
        public long GetLong(string key, long def) => Read(key, def);
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool def) => Read(key, def);
        public double GetDouble(string key) => Read(key, 0d);
        public double GetDouble(string key, double def) => Read(key, def);
        public float GetFloat(string key) => Read(key, 0f);
    }

    public interface IParcelable : IJavaObject { }

    /// <summary>The main thread's message queue. A host runs it with <see cref="RunUntilIdle"/>.</summary>
    public sealed class Looper : Java.Lang.Object
    {
        private sealed class Message
        {
            public long Due;
            public long Seq;
            public Action Action;
            public object Token;
        }

        private readonly List<Message> _queue = new List<Message>();
        private long _clock;
        private long _seq;

        public static Looper MainLooper { get; } = new Looper();
        /// <summary>The thread that runs the queue: the first thread that calls into the UI (the host's).</summary>
        public static int MainThreadId { get; set; } = Thread.CurrentThread.ManagedThreadId;
        public static Looper MyLooper() => Thread.CurrentThread.ManagedThreadId == MainThreadId ? MainLooper : null;
        /// <summary>
        /// Does nothing, unlike Android, where prepare gives the calling thread its own looper, so
        /// MyLooper still gives null on any thread but the one in MainThreadId.
        /// </summary>
        public static void Prepare() { }
        public Thread Thread { get; } = Thread.CurrentThread;
        public bool IsCurrentThread => Thread.CurrentThread.ManagedThreadId == MainThreadId;
        /// <summary>Virtual time of the queue in milliseconds; posts with a delay wait for it.</summary>
        public long Now { get { lock (_queue) return _clock; } }

        internal void Enqueue(Action action, long delayMillis, object token)
        {
            lock (_queue) _queue.Add(new Message { Due = _clock + Math.Max(0, delayMillis), Seq = _seq++, Action = action, Token = token });
        }

        internal void RemoveAll(object token, Action action)
        {
            lock (_queue) _queue.RemoveAll(m => (token == null || m.Token == token) && (action == null || m.Action == action));
        }

        /// <summary>Drops every queued message (a host starting the app afresh in the same process).</summary>
        public void Clear() { lock (_queue) _queue.Clear(); }

        /// <summary>Runs queued work, letting virtual time run forward at most <paramref name="maxAdvanceMillis"/>;
        /// returns the number of messages run.</summary>
        public int RunUntilIdle(long maxAdvanceMillis = 1000, int maxMessages = 100000)
        {
            // Unlike Android, where a looper thread runs each message once the uptime clock
            // reaches its due time, nothing runs here until a host calls this method, and virtual
            // time jumps straight to each due message: with the clock at 0, a 500 ms post runs and
            // moves the clock to 500, while a 2000 ms post stays queued.
            var start = Now;
            var count = 0;
            while (count < maxMessages)
            {
                Message next;
                lock (_queue)
                {
                    next = _queue.OrderBy(m => m.Due).ThenBy(m => m.Seq).FirstOrDefault();
                    if (next == null || next.Due > start + maxAdvanceMillis) break;
                    _queue.Remove(next);
                    if (next.Due > _clock) _clock = next.Due;
                }
                next.Action();
                count++;
            }
            return count;
        }
    }

    public class Handler : Java.Lang.Object
    {
        /// <summary>
        /// Always binds to the main looper, whereas Android's parameterless Handler takes the
        /// calling thread's looper and throws on a thread that has none.
        /// </summary>
        public Handler() : this(Looper.MainLooper) { }
        public Handler(Looper looper) { Looper = looper ?? Looper.MainLooper; }
        public Looper Looper { get; }
        public bool Post(Action action) { Looper.Enqueue(action, 0, this); return true; }
        public bool Post(Java.Lang.IRunnable r) => Post(r.Run);
        public bool PostDelayed(Action action, long delayMillis) { Looper.Enqueue(action, delayMillis, this); return true; }
        public bool PostDelayed(Java.Lang.IRunnable r, long delayMillis) => PostDelayed(r.Run, delayMillis);
        public void RemoveCallbacks(Action action) => Looper.RemoveAll(this, action);
    }

    public enum BuildVersionCodes
    { Lollipop = 21, O = 26, P = 28 }

    public static class Build
    {
        /// <summary>A Samsung: its launcher shows the app icon's badge.</summary>
        public static string Manufacturer => "samsung";
        public static string Model => "AndroidHost";
        public static string Brand => "host";

        public static class VERSION
        {
            /// <summary>
            /// Fixed at API 28, so every check against O or Lollipop passes here, whereas Android
            /// reports the device's own level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.P;
            public static string Release => "9";
        }
    }

    /// <summary>External storage is a folder under the app's base directory.</summary>
    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        public static Java.IO.File ExternalStorageDirectory => new Java.IO.File(System.IO.Path.Combine(AppContext.BaseDirectory, "external"));
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(System.IO.Path.Combine(ExternalStorageDirectory.Path, type));
    }

    public class Vibrator : Java.Lang.Object
    {
        public long LastVibration { get; private set; }
        /// <summary>
        /// Nothing vibrates: this only records the duration, and Cancel leaves LastVibration
        /// unchanged.
        /// </summary>
        public void Vibrate(long milliseconds) { LastVibration = milliseconds; }
        public void Vibrate(VibrationEffect effect) { LastVibration = effect.Milliseconds; }
        public void Cancel() { }
    }

    public class VibrationEffect : Java.Lang.Object
    {
        public long Milliseconds { get; private set; }
        /// <summary>
        /// The amplitude is ignored and nothing is checked, whereas Android throws for a
        /// non-positive duration or an amplitude outside 1 to 255 other than the default.
        /// </summary>
        public static VibrationEffect CreateOneShot(long milliseconds, int amplitude) => new VibrationEffect { Milliseconds = milliseconds };
    }
}
