/*
 * Android fragments for selection lists. TripClassificationSelectionFragment only supplies a
 * layout and relies on BaseFragment for everything else. SelectionsBaseView gives an MvxListView a
 * SelectionsAdapter, binds the search box, the list and an optional pull-to-refresh control to the
 * view model, and slides the search box in or out as the list scrolls. Scroll-state changes
 * compare the first visible row with the last one stored to set the direction. Scroll events and
 * those state changes then show or hide the box. The handlers and both animation methods share the
 * direction, visibility and distance fields.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Models;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using static Android.Widget.AbsListView;

namespace TalsaTix.Fleet.Droid.Views
{
    /// <summary>
    /// Shown inside the content_frame container of the NavigationContainerViewModel host.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, true)]

    public class TripClassificationSelectionFragment : BaseFragment<TripClassificationSelectionViewModel>
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_tripclassification_selection;

        /// <summary>
        /// Only forwards to the base. The inflated layout comes from FragmentLayoutId.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);
        }
    }

    public abstract class SelectionsBaseView<TViewModel> : BaseFragment<TViewModel>
        where TViewModel : class, ITalsatixViewModel
    {
        private MvxSwipeRefreshLayout _refresher;
        private EditText _searchText;
        private global::MvvmCross.Platforms.Android.Binding.Views.MvxListView _listview;
        /// <summary>
        /// Starts at 0. The first scroll event sets it to the search box height, and HideSearchBar
        /// uses it as the upward slide distance.
        /// </summary>
        private float _scrollDistance = 0;
        private bool _isScrollingDown = false;
        private bool _searchBarIsVisible = false;
        /// <summary>
        /// First visible list position stored at the last touch or fling state change. It starts at
        /// 0, the top row.
        /// </summary>
        int _lastTopVisibleItem;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            _listview = view.FindViewById<global::MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.listView);
            _listview.Adapter = new SelectionsAdapter(this.Activity, this.BindingContext);

            _listview.ScrollStateChanged += HandleScrollStateChanged;
            _listview.Scroll += HandleScroll;
            
            _refresher = view.FindViewById<MvxSwipeRefreshLayout>(Resource.Id.refresher);
            // The layout may have no refresher. The null-conditional call here and the null check
            // in BindView both allow for that.
            _refresher?.SetColorSchemeResources(Resource.Color.amber, Resource.Color.blue_grey_500, Resource.Color.green_500, Resource.Color.cyan_500);
            _searchText = view.FindViewById<EditText>(Resource.Id.txtSearch);
            this.BindView();

            return view;
        }

        private void BindView()
        {
            // The binding expressions are written against ISelections, not TViewModel.
            var bindingSet = this.CreateBindingSet<SelectionsBaseView<TViewModel>, ISelections>();

            // The inverted converter disables typing while IsLoading is true and enables it again
            // when loading ends.
            bindingSet.Bind(_searchText).For(v => v.Enabled).To(vm => vm.IsLoading).WithConversion<TalsaTix.Fleet.Core.Converters.InvertedBooleanValueConverter>();
            bindingSet.Bind(_listview).For(v => v.Enabled).To(vm => vm.IsLoading).WithConversion<TalsaTix.Fleet.Core.Converters.InvertedBooleanValueConverter>();

            if (_refresher != null)
            {
                bindingSet.Bind(_refresher).For(v => v.RefreshCommand).To(vm => vm.RefreshCommand);
                bindingSet.Bind(_refresher).For(v => v.Refreshing).To(vm => vm.IsRefreshing);
            }

            // No binding above takes effect until Apply runs.
            bindingSet.Apply();
        }

        private void ShowSearchBar()
        {

            _searchBarIsVisible = true;

            // Slides the list from its current Y offset back to 0. FillAfter keeps it at the end
            // position once the 50 ms animation ends.
            var listAnimation = new TranslateAnimation(_listview.GetX(), _listview.GetX(), _listview.GetY(), 0);
            listAnimation.Duration = 50;
            listAnimation.FillAfter = true;
            _listview.StartAnimation(listAnimation);

            // The box is made visible before it animates. FillBefore applies the start offset
            // right away, so it does not flash at its final place.
            _searchText.Visibility = ViewStates.Visible;
            var searchTextAnimation = new TranslateAnimation(_searchText.GetX(), _searchText.GetX(), _searchText.GetY(), 0);
            searchTextAnimation.Duration = 50;
            searchTextAnimation.FillBefore = true;
            _searchText.StartAnimation(searchTextAnimation);

        }

        private void HideSearchBar()
        {

            _searchBarIsVisible = false;

            // Slides the box up by _scrollDistance, the box height recorded in HandleScroll.
            var searchTextAnimation = new TranslateAnimation(_searchText.GetX(), _searchText.GetX(), _searchText.GetY(), -_scrollDistance);
            searchTextAnimation.Duration = 100;
            searchTextAnimation.FillAfter = true;
            _searchText.StartAnimation(searchTextAnimation);
            _searchText.Visibility = ViewStates.Gone;

            var listAnimation = new TranslateAnimation(_listview.GetX(), _listview.GetX(), _listview.GetY(), _searchText.GetY());
            listAnimation.Duration = 50;
            listAnimation.FillAfter = true;
            _listview.StartAnimation(listAnimation);

        }

        private void HandleScroll(object sender, ScrollEventArgs e)
        {
            // On the first event _scrollDistance is 0, so this block runs once. For example, with
            // a 48 px box it stores 48 and marks the bar visible while scrolling down, so that
            // event neither shows nor hides it. A box 1 px tall or less re-enters this block on
            // every event.
            if (_scrollDistance <= 1)
            {
                _searchBarIsVisible = true;
                _isScrollingDown = true;
                _scrollDistance = _searchText.Height;
            }

            // Direction comes from HandleScrollStateChanged. Checking visibility first keeps
            // repeated Scroll events from restarting the same animation.
            if (_isScrollingDown)
            {
                if (!_searchBarIsVisible)
                {
                    ShowSearchBar();
                }
            }
            else if ((!_isScrollingDown) && _searchBarIsVisible)
            {
                HideSearchBar();
            }
        }

        private void HandleScrollStateChanged(object sender, ScrollStateChangedEventArgs e)
        {
            // Ignores state changes from any view other than this list.
            if (e.View.Id == _listview.Id)
            {
                switch (e.ScrollState)
                {
                    case Android.Widget.ScrollState.TouchScroll:
                    case Android.Widget.ScrollState.Fling:
                        {
                            // store the last visible top row.
                            var currentFirstVisibleItem = _listview.FirstVisiblePosition;
                            // A larger first visible position means the user moved further down
                            // the list. For example, last 3 and now 7 hides the bar, 7 then 2
                            // shows it, and equal positions change nothing.
                            if (currentFirstVisibleItem > _lastTopVisibleItem)
                            {
                                _isScrollingDown = false;
                                if (_searchBarIsVisible)
                                {
                                    HideSearchBar();
                                }
                            }
                            else if (currentFirstVisibleItem < _lastTopVisibleItem)
                            {
                                _isScrollingDown = true;
                                if (!_searchBarIsVisible)
                                {
                                    ShowSearchBar();
                                }
                            }

                            // Stored in every case, so the next gesture is compared with where
                            // this one began.
                            _lastTopVisibleItem = currentFirstVisibleItem;

                        }
                        break;
                }
            }
        }
    }
}
