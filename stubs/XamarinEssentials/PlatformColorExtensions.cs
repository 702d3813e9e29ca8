// Stands in for Xamarin.Essentials' Android part: the colour conversion the served, platform-neutral package lacks.
namespace Xamarin.Essentials
{
    public static class PlatformColorExtensions
    {
        public static global::Android.Graphics.Color ToPlatformColor(this System.Drawing.Color color) => new global::Android.Graphics.Color(color.R, color.G, color.B, color.A);
    }
}
