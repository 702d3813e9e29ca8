/*
 * Hosts the dashboard: a header showing the chosen site and date, and a swipeable pager with one
 * page per entry in ViewModel.DashboardItems. OnCreateView finds and binds the header views,
 * builds the pager and its indicator, then starts loading graph data in the background. The
 * current page index lives in ViewModel.SharedContext: each scroll writes it and OnResume scrolls
 * back to it, so the page survives leaving and returning to the tab. Portrait shows the header,
 * tab bar and action bar, and landscape hides all three.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.OS;
using AndroidX.ViewPager.Widget;
using Android.Views;
using Android.Widget;
using TalsaTix.Fleet.Core.Styles;
using TalsaTix.Fleet.Core.ViewModels.Dashboard;
using TalsaTix.Fleet.Droid.Classes.Helpers;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Views.Interfaces;
using TalsaTix.Fleet.Droid.Views.Navigation;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using Xamarin.Essentials;
using static AndroidX.ViewPager.Widget.ViewPager;
using Orientation = Android.Content.Res.Orientation;

namespace TalsaTix.Fleet.Droid.Views.Dashboard
{
    [MvxFragmentPresentation(FragmentHostViewType = typeof(NavigationFragment), FragmentContentId = Resource.Id.tabContentFrame, AddToBackStack = false)]
    public class DashboardFragment : BaseFragment<DashboardViewModel>, IOnBackListener
    {
        private Android.Views.View view;
        private LinearLayout dashboardHeaderView;
        private LinearLayout dashboardHeaderDivider;
        private LinearLayout siteView;
        private LinearLayout dateView;
        private LinearLayout contentView;
        private TextView siteText;
        private TextView dateText;
        private IBaseActivity baseActivity;
        private NavigationFragment navFragment;

        private ViewPager viewPager;

        protected override int FragmentLayoutId => Resource.Layout.fragmentdashboard;

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            view = base.OnCreateView(inflater, container, savedInstanceState);
            // Both casts yield null when the host is not an IBaseActivity or the parent is not a
            // NavigationFragment; OnConfigurationChanged calls through them without checks, so it
            // needs both.
            baseActivity = this.Activity as IBaseActivity;
            navFragment = this.ParentFragment as NavigationFragment;

            FindViewElements();
            BindViewElements();

            var indicator = this.view.FindViewById<CirclePageIndicator>(Resource.Id.indicator);
            viewPager = this.view.FindViewById<ViewPager>(Resource.Id.viewPager);
            contentView = this.view.FindViewById<LinearLayout>(Resource.Id.contentView);

            var viewPagerFragments = new List<MvxViewPagerFragmentInfo>();
            // Each dashboard item yields one page, in list order, whose fragment type comes from
            // ToDashboardFragmentType; title and tag are empty strings.
            foreach (var dashboardItem in ViewModel.DashboardItems)
            {
                viewPagerFragments.Add(new MvxViewPagerFragmentInfo(string.Empty,
                    string.Empty,
                    dashboardItem.ToDashboardFragmentType(),
                    new MvvmCross.ViewModels.MvxViewModelRequest(dashboardItem.ToDashboardFragmentType())));
            }

            // Keeps up to five pages on each side of the current one alive, so with six or fewer
            // dashboard items no page is torn down and rebuilt while swiping.
            viewPager.OffscreenPageLimit = 5;
            // Pages are child fragments of this fragment, so they are managed by its
            // ChildFragmentManager.
            viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(Activity, ChildFragmentManager, viewPagerFragments);
            viewPager.PageScrolled += ViewPagerScrolled;
            viewPager.SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());
            viewPager.SetClipToPadding(false);
            indicator.SetViewPager(viewPager);
            indicator.SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());

            // Runs on a thread-pool thread and is not awaited, so the view is returned before the
            // data arrives; the date range check runs only after LoadGraphData finishes.
            Task.Run(async () =>
            {
                await ViewModel.LoadGraphData();
                ViewModel.ResetWhenDateRangeNotSupported();
            });
            contentView.SetBackgroundColor(SharedColors.LighterGrey.ToPlatformColor());
            return view;
        }
        private void ViewPagerScrolled(object sender, PageScrolledEventArgs e)
        {
            // PageScrolled fires many times during a swipe; Position is the leftmost visible page,
            // so while dragging from page 2 to 3 it stays 2 until page 3 settles.
            this.ViewModel.SharedContext.CurrentDashboardPageIndex = e.Position;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            // Any other orientation value leaves the header, tab bar and action bar as they are.
            if (newConfig.Orientation == Orientation.Portrait)
            {
                // portrait
                this.dashboardHeaderView.Visibility = ViewStates.Visible;
                navFragment.ShowHideTabBar(true);
                baseActivity.ShowHideActionBar(true);
            }
            else if (newConfig.Orientation == Orientation.Landscape)
            {
                // landscape
                this.dashboardHeaderView.Visibility = ViewStates.Gone;
                navFragment.ShowHideTabBar(false);
                baseActivity.ShowHideActionBar(false);
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            // Marks the dashboard tab active before the pager returns, with animation, to the
            // index last written by ViewPagerScrolled.
            this.SetActiveTab(Core.Routers.TabRoute.Dashboard);
            // Scroll viewpager to current position
            viewPager.SetCurrentItem(ViewModel.SharedContext.CurrentDashboardPageIndex, true);
        }

        /// <summary>
        /// Must run before BindViewElements, which binds to the fields set here; it also applies
        /// the shared colours to the divider and both header texts.
        /// </summary>
        private void FindViewElements()
        {
            dashboardHeaderView = view.FindViewById<LinearLayout>(Resource.Id.dashboardInfoHeader);
            dashboardHeaderDivider = view.FindViewById<LinearLayout>(Resource.Id.dashboardHeaderDivider);
            siteView = view.FindViewById<LinearLayout>(Resource.Id.siteView);
            dateView = view.FindViewById<LinearLayout>(Resource.Id.dateView);
            siteText = view.FindViewById<TextView>(Resource.Id.siteText);
            dateText = view.FindViewById<TextView>(Resource.Id.dateText);
            dashboardHeaderDivider.SetBackgroundColor(SharedColors.LightGrey.ToPlatformColor());
            siteText.SetTextColor(SharedColors.AccentColor.ToPlatformColor());
            dateText.SetTextColor(SharedColors.AccentColor.ToPlatformColor());
        }

        /// <summary>
        /// The two header texts show the selected date type and site text, and tapping the date or
        /// site row runs the matching selection command.
        /// </summary>
        private void BindViewElements()
        {
            this.ClearBindings("DashboardFragment");
            var bindingSet = this.CreateBindingSet<DashboardFragment, DashboardViewModel>();

            bindingSet.Bind(dateText).For(c => c.Text).To(vm => vm.SelectedDateType);
            bindingSet.Bind(dateView).For(v => v.BindClick()).To(vm => vm.DateSelectionCommand);

            bindingSet.Bind(siteText).For(c => c.Text).To(vm => vm.SelectedSiteText);
            bindingSet.Bind(siteView).For(v => v.BindClick()).To(vm => vm.SiteSelectionsCommand);

            bindingSet.Apply();
        }
    }
}
