// Stands in for Android (Mono.Android / AndroidX / Material): Android.Content Context, ContextWrapper, Intent, dialog interfaces, shared preferences.
using System;
using System.Collections.Generic;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LayoutInflaterService = "layout_inflater";
        public const string InputMethodService = "input_method";
        public const string WindowService = "window";
        public const string VibratorService = "vibrator";
        public const string NotificationService = "notification";
        public const string LocationService = "location";

        /// <summary>Activities asked for through StartActivity, for the host to start in order.</summary>
        public static readonly System.Collections.Concurrent.ConcurrentQueue<ActivityStartRequest> PendingActivityStarts = new System.Collections.Concurrent.ConcurrentQueue<ActivityStartRequest>();

        private LayoutInflater _inflater;

        protected Context() { }
        protected Context(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract Context ApplicationContext { get; }
        public virtual Resources Resources => Resources.System;
        public virtual AssetManager Assets => Resources.Assets;
        public virtual string PackageName => Resources.PackageName;
        /// <summary>
        /// A new theme comes back on every read, where Android returns the context's one theme.
        /// </summary>
        public virtual Resources.Theme Theme => Resources.NewTheme();
        public virtual ContentResolver ContentResolver { get; } = new ContentResolver();
        public virtual PM.PackageManager PackageManager { get; } = new PM.PackageManager();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            // The layout inflater is kept per context, but every other service gets a new object
            // on each call. Android hands back the same service object from a context.
            switch (name)
            {
                case LayoutInflaterService: return _inflater ??= LayoutInflater.Create(this);
                case InputMethodService: return new Views.InputMethods.InputMethodManager();
                case WindowService: return new WindowManager();
                case VibratorService: return new Vibrator();
                case NotificationService: return new App.NotificationManager();
                case LocationService: return new Locations.LocationManager();
                default: return null;
            }
        }

        public virtual string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] args) => Resources.GetString(resId, args);
        public virtual Graphics.Drawables.Drawable GetDrawable(int resId) => Resources.GetDrawable(resId);
        public Graphics.Color GetColor(int resId) => Resources.GetColor(resId);
        /// <summary>
        /// Only queues the request for the host, and nothing is started here.
        /// </summary>
        public virtual void StartActivity(Intent intent) => PendingActivityStarts.Enqueue(new ActivityStartRequest(intent, this as App.Activity, -1));
        public virtual void StartActivity(Type type) => StartActivity(new Intent(this, type));
        /// <summary>
        /// An empty body, so no receiver hears the broadcast.
        /// </summary>
        public virtual void SendBroadcast(Intent intent) { }
        /// <summary>
        /// Starts nothing and just hands back the intent's component, which is null for an intent
        /// made from an action alone.
        /// </summary>
        public virtual ComponentName StartService(Intent service) => service.Component;

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => ObtainStyledAttributes(set, attrs, 0, 0);
        public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(Resources, null, attrs);
        /// <summary>
        /// The default style attribute and resource are ignored, so only values written in the
        /// attribute set are read, without theme or style defaults.
        /// </summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(Resources, set, attrs);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper(Context @base) { BaseContext = @base; }
        protected ContextWrapper(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
        public virtual Context BaseContext { get; private set; }
        protected virtual void AttachBaseContext(Context @base) { BaseContext = @base; }
        public override Context ApplicationContext => BaseContext?.ApplicationContext ?? App.Application.Context ?? this;
    }

    public class ComponentName : Java.Lang.Object
    {
        public ComponentName(Context context, Type type) { PackageName = context?.PackageName; ClassName = type.FullName; Type = type; }
        public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
        public ComponentName(Context context, string cls) : this(context?.PackageName, cls) { }
        public string FlattenToShortString() => PackageName + "/" + ClassName;
        public string PackageName { get; }
        public string ClassName { get; }
        public Type Type { get; }
    }

    [Flags]
    public enum ActivityFlags
    { NoHistory = 0x40000000, NewTask = 0x10000000, ClearTop = 0x04000000, ClearTask = 0x00008000 }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionChooser = "android.intent.action.CHOOSER";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraIntent = "android.intent.extra.INTENT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Net.Uri uri) { Action = action; Data = uri; }
        public Intent(Context context, Type type) { Component = new ComponentName(context, type); }
        /// <summary>
        /// Type, Package and Categories are not copied, unlike Android's copy constructor, which
        /// copies them with the rest.
        /// </summary>
        public Intent(Intent o) { Action = o.Action; Data = o.Data; Component = o.Component; Flags = o.Flags; Extras = o.Extras == null ? null : new Bundle(o.Extras); }

        public string Action { get; set; }
        public Net.Uri Data { get; set; }
        public string Type { get; set; }
        public ComponentName Component { get; set; }
        public ActivityFlags Flags { get; set; }
        public Bundle Extras { get; private set; }
        public ICollection<string> Categories { get; } = new List<string>();

        private Bundle Ensure() => Extras ??= new Bundle();
        public Intent PutExtra(string name, string value) { Ensure().PutString(name, value); return this; }
        public Intent PutExtra(string name, bool value) { Ensure().PutBoolean(name, value); return this; }
        public Intent PutExtra(string name, int value) { Ensure().PutInt(name, value); return this; }
        public Intent PutExtra(string name, long value) { Ensure().PutLong(name, value); return this; }
        public Intent PutExtra(string name, double value) { Ensure().PutDouble(name, value); return this; }
        public Intent PutExtra(string name, string[] value) { Ensure().Put(name, value); return this; }
        public Intent PutExtra(string name, Bundle value) { Ensure().PutBundle(name, value); return this; }
        public Intent PutExtra(string name, Android.OS.IParcelable value) { Ensure().Put(name, value); return this; }
        public Intent PutExtras(Bundle extras) { Ensure().PutAll(extras); return this; }
        public Intent PutExtras(Intent src) { if (src.Extras != null) Ensure().PutAll(src.Extras); return this; }
        public string GetStringExtra(string name) => Extras?.GetString(name);
        public int GetIntExtra(string name, int def) => Extras == null ? def : Extras.GetInt(name, def);
        public Intent SetAction(string action) { Action = action; return this; }
        public Intent SetType(string type) { Type = type; return this; }
        public Intent SetData(Net.Uri data) { Data = data; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        public Intent AddCategory(string category) { Categories.Add(category); return this; }
        public string Package { get; set; }

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent(ActionChooser);
            chooser.Ensure().Put(ExtraIntent, target);
            chooser.Ensure().PutString(ExtraTitle, title);
            return chooser;
        }
    }

    public interface IDialogInterface : IJavaObject
    {
        void Cancel();
        void Dismiss();
    }

    public interface IDialogInterfaceOnDismissListener : IJavaObject
    {
        void OnDismiss(IDialogInterface dialog);
    }

    public interface IDialogInterfaceOnCancelListener : IJavaObject
    {
        void OnCancel(IDialogInterface dialog);
    }

    public class DialogKeyEventArgs : EventArgs
    {
        public DialogKeyEventArgs(bool handled, Keycode keyCode, KeyEvent e) { Handled = handled; KeyCode = keyCode; Event = e; }
        public bool Handled { get; set; }
        public Keycode KeyCode { get; }
        public KeyEvent Event { get; }
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    /// <summary>The device's content providers as rows in memory, by uri (the launcher's badge provider among them).</summary>
    public class ContentResolver : Java.Lang.Object
    {
        public static readonly Dictionary<Net.Uri, List<ContentValues>> Rows = new Dictionary<Net.Uri, List<ContentValues>>();

        /// <summary>
        /// Always null, where Android asks the provider for the MIME type.
        /// </summary>
        public string GetType(Net.Uri uri) => null;

        /// <summary>Adds the row to the collection at <paramref name="url"/>; the row is also found under the uri returned.</summary>
        public Net.Uri Insert(Net.Uri url, ContentValues values)
        {
            var item = Net.Uri.WithAppendedPath(url, Guid.NewGuid().ToString("N"));
            lock (Rows)
            {
                if (!Rows.TryGetValue(url, out var rows)) Rows[url] = rows = new List<ContentValues>();
                rows.Add(values);
                Rows[item] = new List<ContentValues> { values };
            }
            return item;
        }

        /// <summary>Removes the row inserted at <paramref name="uri"/> from its collection.</summary>
        public int Delete(Net.Uri uri, string where, string[] selectionArgs)
        {
            lock (Rows)
            {
                // The where clause and its arguments are ignored. Only the row or collection
                // stored under this exact uri goes, and its rows are also taken out of every other
                // list.
                if (!Rows.Remove(uri, out var removed)) return 0;
                foreach (var rows in Rows.Values) rows.RemoveAll(removed.Contains);
                return removed.Count;
            }
        }

        /// <summary>Sets the values on the rows matching <paramref name="where"/> ("column=? AND ..." with its arguments).</summary>
        public int Update(Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            var rows = Find(uri, where, selectionArgs);
            lock (Rows) foreach (var row in rows) foreach (var value in values.Values) row.Values[value.Key] = value.Value;
            return rows.Count;
        }

        public static List<ContentValues> Find(Net.Uri uri, string where = null, string[] selectionArgs = null)
        {
            var columns = string.IsNullOrEmpty(where) ? new string[0] : where.Split(" AND ");
            bool Matches(ContentValues row)
            {
                for (var i = 0; i < columns.Length; i++)
                    if (!row.Values.TryGetValue(columns[i].Split('=')[0].Trim(), out var v) || v?.ToString() != selectionArgs[i]) return false;
                return true;
            }
            lock (Rows) return Rows.TryGetValue(uri, out var rows) ? rows.FindAll(Matches) : new List<ContentValues>();
        }
    }

    public interface ISharedPreferences : IJavaObject
    {
        ISharedPreferencesEditor Edit();
        string GetString(string key, string defValue);
        bool GetBoolean(string key, bool defValue);
        int GetInt(string key, int defValue);
        long GetLong(string key, long defValue);
        bool Contains(string key);
        IDictionary<string, object> All { get; }
    }

    public interface ISharedPreferencesEditor : IJavaObject
    {
        ISharedPreferencesEditor PutString(string key, string value);
        ISharedPreferencesEditor PutBoolean(string key, bool value);
        ISharedPreferencesEditor PutInt(string key, int value);
        ISharedPreferencesEditor PutLong(string key, long value);
        ISharedPreferencesEditor Remove(string key);
        ISharedPreferencesEditor Clear();
        bool Commit();
        void Apply();
    }

    /// <summary>In-memory preferences, one store per name for the process.</summary>
    internal class SharedPreferences : Java.Lang.Object, ISharedPreferences, ISharedPreferencesEditor
    {
        private static readonly Dictionary<string, SharedPreferences> Stores = new Dictionary<string, SharedPreferences>();
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public static SharedPreferences Get(string name)
        {
            lock (Stores)
            {
                if (!Stores.TryGetValue(name ?? "", out var p)) Stores[name ?? ""] = p = new SharedPreferences();
                return p;
            }
        }

        /// <summary>
        /// A stored value of another type gives the default here, where Android throws
        /// ClassCastException.
        /// </summary>
        private T Read<T>(string key, T def) { lock (_values) return _values.TryGetValue(key, out var v) && v is T t ? t : def; }
        private ISharedPreferencesEditor Write(string key, object value) { lock (_values) _values[key] = value; return this; }
        /// <summary>
        /// The editor is the store itself, so each put, remove and clear takes effect at once and
        /// Commit and Apply have nothing to write. Android holds edits until Commit or Apply, and
        /// nothing here outlives the process.
        /// </summary>
        public ISharedPreferencesEditor Edit() => this;
        public string GetString(string key, string defValue) => Read(key, defValue);
        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public bool Contains(string key) { lock (_values) return _values.ContainsKey(key); }
        public IDictionary<string, object> All { get { lock (_values) return new Dictionary<string, object>(_values); } }
        public ISharedPreferencesEditor PutString(string key, string value) => Write(key, value);
        public ISharedPreferencesEditor PutBoolean(string key, bool value) => Write(key, value);
        public ISharedPreferencesEditor PutInt(string key, int value) => Write(key, value);
        public ISharedPreferencesEditor PutLong(string key, long value) => Write(key, value);
        public ISharedPreferencesEditor Remove(string key) { lock (_values) _values.Remove(key); return this; }
        public ISharedPreferencesEditor Clear() { lock (_values) _values.Clear(); return this; }
        public bool Commit() => true;
        public void Apply() { }
    }
}
