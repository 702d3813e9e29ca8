using Android.Widget;

// ReSharper disable once CheckNamespace
namespace TalsaTix.Fleet.Droid.Extensions
{
    /// <summary>
    /// Dynamically add items to the LinearLayout in JAVA UI code
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal static class LinearLayoutExtensions
    {
        /// <summary>
        /// Adds the buttons binding.
        /// </summary>
        internal static string BindWidgetHeaderButtons(this LinearLayout item) => "Buttons";
    }
}
