/*
 * Declares overflow menu control for a fragment: closing, toggling, and an expanded flag.
 */
using Android.Views;
using AndroidX.AppCompat.Widget;

namespace TalsaTix.Fleet.Droid.Views.Navigation
{
    public interface INavigationFragment
    {
        void CloseOverFlowMenu();
        bool IsMenuExpanded { get; set; }
        void ToggleOverFlowMenu(bool showPrevious);
    }
}
