using AndroidX.AppCompat.Widget;

// ReSharper disable once CheckNamespace
namespace TalsaTix.Fleet.Droid.Extensions
{
    /// <summary>
    /// Binding names for AndroidX.AppCompat.Widget.Toolbar.
    /// The binding-name are used in the tool-bar layout xml code.
    /// </summary>
    // ReSharper disable once InconsistentNaming
    internal static class ToolbarExtensions
    {
        /// <summary>
        /// Adds the buttons binding to dynamically add buttons
        /// The buttons are created as java ui(.xml) items
        /// </summary>
        internal static string BindAppBarButtons(this Toolbar item) => "Buttons";
    }
}
