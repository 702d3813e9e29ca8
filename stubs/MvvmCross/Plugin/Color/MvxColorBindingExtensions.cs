// Stands in for MvvmCross.Plugin.Color: the Android BindTextColor/BindBackgroundColor target names (the bindings are registered by the Android binding builder).
using Android.Views;
using Android.Widget;

namespace MvvmCross.Plugin.Color.Platforms.Android.Binding
{
    public static class MvxColorBindingExtensions
    {
        public static string BindTextColor(this TextView view) => "TextColor";
        public static string BindBackgroundColor(this View view) => "BackgroundColor";
    }
}
