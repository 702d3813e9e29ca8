using Android.Views;

// ReSharper disable once CheckNamespace
namespace TalsaTix.Fleet.Droid.Extensions
{
    // ReSharper disable once InconsistentNaming
    public static class ProgressBarExtensions
    {
        /// <summary>
        /// Supplies only the "ProgressBar" binding name, and the view is unused.
        /// </summary>
        internal static string BindProgressBar(this View view) => "ProgressBar";
    }
}
