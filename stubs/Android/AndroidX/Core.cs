// Stands in for Android (Mono.Android / AndroidX / Material): AndroidX.Core (ContextCompat, FileProvider, NotificationCompat, RoundedBitmapDrawable).
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static int GetColor(Context context, int id) => context.Resources.GetColor(id).ToArgb();
        public static ColorStateList GetColorStateList(Context context, int id) => context.Resources.GetColorStateList(id);
        public static Drawable GetDrawable(Context context, int id) => context.Resources.GetDrawable(id);
        /// <summary>
        /// Always reports granted in this stub, whatever the permission; AndroidX returns the
        /// context's actual grant state.
        /// </summary>
        public static Permission CheckSelfPermission(Context context, string permission) => Permission.Granted;
        /// <summary>
        /// The options bundle is dropped here; AndroidX passes it on to the context's
        /// StartActivity.
        /// </summary>
        public static void StartActivity(Context context, Intent intent, Android.OS.Bundle options) => context.StartActivity(intent);
    }

    public class FileProvider : Java.Lang.Object
    {
        /// <summary>
        /// Joins authority and file name only; AndroidX maps the file through the provider's
        /// configured roots and throws if none matches.
        /// </summary>
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file) => Android.Net.Uri.Parse("content://" + authority + "/" + file.Name);
    }
}

namespace AndroidX.Core.App
{
    public static class NotificationCompat
    {
        public abstract class Style : Java.Lang.Object { }

        public class BigTextStyle : Style
        {
            public string Text { get; private set; }
            public string SummaryText { get; private set; }
            public BigTextStyle BigText(string text) { Text = text; return this; }
            public BigTextStyle SetSummaryText(string text) { SummaryText = text; return this; }
        }

        /// <summary>Collects what Build() puts into the notification.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly Notification _notification = new Notification();
            private Style _style;
            public Builder(Context context) { }
            public Builder(Context context, string channelId) { _notification.ChannelId = channelId; }
            public Builder SetContentTitle(string title) { _notification.Title = title; return this; }
            public Builder SetStyle(Style style) { _style = style; return this; }
            public Builder SetSmallIcon(int icon) => this;
            public Builder SetColor(int argb) => this;
            public Builder SetAutoCancel(bool autoCancel) => this;
            public Builder SetContentIntent(PendingIntent intent) { _notification.ContentIntent = intent; return this; }
            public Builder SetVisibility(int visibility) => this;
            public Builder SetGroup(string groupKey) => this;
            public Builder SetGroupSummary(bool isGroupSummary) => this;

            public Notification Build()
            {
                if (_notification.Text == null && _style is BigTextStyle b) _notification.Text = b.Text;
                return _notification;
            }
        }
    }
}

namespace AndroidX.Core.Graphics.Drawable
{
    public class RoundedBitmapDrawable : BitmapDrawable
    {
        internal RoundedBitmapDrawable(Resources res, Bitmap bitmap) : base(res, bitmap) { }
        public float CornerRadius { get; set; }
        public bool AntiAlias { get; set; }
        public void SetAntiAlias(bool aa) => AntiAlias = aa;
    }

    public static class RoundedBitmapDrawableFactory
    {
        public static RoundedBitmapDrawable Create(Resources res, Bitmap src) => new RoundedBitmapDrawable(res, src);
    }
}

