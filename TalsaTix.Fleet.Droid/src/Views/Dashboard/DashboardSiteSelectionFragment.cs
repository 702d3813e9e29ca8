/*
 * Shows the site selection screen in the navigation container's content frame and pushes it on the
 * back stack; everything except the inflated layout comes from SelectionsBaseView.
 */
using Android.Widget;
using TalsaTix.Fleet.Core.ViewModels.Dashboard;
using MvvmCross.Droid.Support.V7.AppCompat;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace TalsaTix.Fleet.Droid.Views.Dashboard
{
    [MvxFragmentPresentation(typeof(TalsaTix.Fleet.Core.ViewModels.Navigation.NavigationContainerViewModel), Resource.Id.content_frame, addToBackStack: true)]
    public class DashboardSiteSelectionFragment : SelectionsBaseView<DashboardSiteSelectionViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragmentgraphsiteselection;
    }
}
