// Stands in for Android (Mono.Android / AndroidX / Material): system services and small namespaces: Android.Net, Android.Content.PM, Android.Views.InputMethods, Android.App notifications/Service/attributes, Android.Locations, Android.Provider, Android.Webkit, Android.Media, Android.App.Job.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Net
{
    public sealed class Uri : Java.Lang.Object, OS.IParcelable
    {
        private readonly string _value;
        private Uri(string value) { _value = value ?? ""; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri WithAppendedPath(Uri baseUri, string pathSegment) => new Uri(baseUri._value.TrimEnd('/') + "/" + pathSegment);
        public string Path => System.Uri.TryCreate(_value, UriKind.Absolute, out var u) ? u.LocalPath : _value;
        public override string ToString() => _value;
        public override bool Equals(object obj) => obj is Uri u && u._value == _value;
        public override int GetHashCode() => _value.GetHashCode();
    }
}

namespace Android.Content
{
    public class ContentValues : Java.Lang.Object
    {
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object>();
        public void Put(string key, string value) => Values[key] = value;
        public void Put(string key, int value) => Values[key] = value;
        public void Put(string key, long value) => Values[key] = value;
    }
}

namespace Android.Content.PM
{
    public enum Permission { Granted = 0 }
    public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, SensorLandscape = 6, SensorPortrait = 7 }
    [Flags] public enum ConfigChanges { Orientation = 128, ScreenSize = 1024 }
    public enum LaunchMode { SingleTop = 1 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; } = "1.0";
        public int VersionCode { get; set; } = 1;
    }

    public class PackageManager : Java.Lang.Object
    {
        public PackageInfo GetPackageInfo(string packageName, int flags) => new PackageInfo { PackageName = packageName };

        /// <summary>The launcher activity's intent: the type marked MainLauncher in the app, when one is known.</summary>
        public Intent GetLaunchIntentForPackage(string packageName) =>
            new Intent(Intent.ActionMain) { Component = LauncherActivityType == null ? new ComponentName(packageName, "") : new ComponentName(App.Application.Context, LauncherActivityType) }.AddCategory(Intent.CategoryLauncher);

        public static Type LauncherActivityType { get; set; }
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0 }

    public enum ImeAction { Unspecified = 0 }

    /// <summary>Tracks whether the soft keyboard would be shown (no keyboard exists).</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public static bool KeyboardShown { get; private set; }
        public bool HideSoftInputFromWindow(IWindowToken windowToken, HideSoftInputFlags flags) { KeyboardShown = false; return true; }
        public bool HideSoftInputFromWindow(IWindowToken windowToken, int flags) { KeyboardShown = false; return true; }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public bool NoHistory { get; set; }
        public Content.PM.LaunchMode LaunchMode { get; set; }
        public Content.PM.ConfigChanges ConfigurationChanges { get; set; }
        public SoftInput WindowSoftInputMode { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApplicationAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceAttribute : Attribute
    {
        public string Name { get; set; }
        public bool Exported { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        public string[] Actions { get; }
    }

    public abstract class Service : ContextWrapper
    {
        protected Service() : base(null) { }
        public override Context BaseContext => Application.Context;
        public Application Application => Application.Current;
        public virtual void OnCreate() { }
        public virtual void OnDestroy() { }
    }

    public enum NotificationImportance { High = 4 }
    public enum NotificationVisibility { Public = 1 }
    [Flags] public enum PendingIntentFlags { CancelCurrent = 268435456 }

    public class NotificationChannel : Java.Lang.Object
    {
        public NotificationChannel(string id, string name, NotificationImportance importance) { Id = id; Name = name; Importance = importance; }
        public string Id { get; }
        public string Name { get; }
        public NotificationImportance Importance { get; }
    }

    public class Notification : Java.Lang.Object
    {
        public string Title { get; set; }
        public string Text { get; set; }
        public string ChannelId { get; set; }
        public PendingIntent ContentIntent { get; set; }
    }

    /// <summary>Posted notifications are kept by id for the host.</summary>
    public class NotificationManager : Java.Lang.Object
    {
        public static readonly Dictionary<int, Notification> Posted = new Dictionary<int, Notification>();
        public static readonly Dictionary<string, NotificationChannel> Channels = new Dictionary<string, NotificationChannel>();
        public void CreateNotificationChannel(NotificationChannel channel) { lock (Channels) Channels[channel.Id] = channel; }
        public void Notify(int id, Notification notification) { lock (Posted) Posted[id] = notification; }
    }

    public sealed class PendingIntent : Java.Lang.Object
    {
        private PendingIntent(Intent intent) { Intent = intent; }
        public Intent Intent { get; }
        public static PendingIntent GetActivity(Context context, int requestCode, Intent intent, PendingIntentFlags flags) => new PendingIntent(intent);
        public void Send() => Application.Context.StartActivity(Intent);
    }
}

namespace Android.App.Job
{
    public class JobInfo : Java.Lang.Object { }
}

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider) { }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    public enum Accuracy { Medium = 2 }
    public enum Power { Medium = 2 }

    /// <summary>No location hardware: the host may set the last known location.</summary>
    public class LocationManager : Java.Lang.Object
    {
        public const string GpsProvider = "gps";
        public static Location LastKnown { get; set; }
        public Location GetLastKnownLocation(string provider) => LastKnown;
        public string GetBestProvider(Criteria criteria, bool enabledOnly) => GpsProvider;
        /// <summary>The device's location setting, on by default.</summary>
        public static bool ProvidersEnabled { get; set; } = true;
        public bool IsProviderEnabled(string provider) => ProvidersEnabled;
    }
}

namespace Android.Provider
{
    public static class Settings { }

    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class Images
        {
            public static class Media
            {
                /// <summary>The device's shared pictures: a folder on this machine, so a picture written there can be read back.</summary>
                public static Net.Uri ExternalContentUri => Net.Uri.Parse(new System.Uri(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "device-media")).AbsoluteUri);
            }
        }
    }
}

namespace Android.Media
{
    public class MediaPlayer : Java.Lang.Object { }
}

namespace Android.Webkit
{
    public class WebView : ViewGroup
    {
        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public string Url { get; private set; }
        public void LoadUrl(string url) => Url = url;
        public void SetBackgroundColor(int color) { }
    }
}
