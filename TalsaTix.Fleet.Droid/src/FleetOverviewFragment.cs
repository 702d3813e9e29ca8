/*
 * Shows the fleet overview list in the tab content area and keeps it in step with
 * FleetOverviewViewModel. OnCreateView looks up the views, creates the list adapter, binds
 * everything to the view model and then subscribes to the list's scroll events. While the list is
 * scrolled, the direction of the first visible row decides whether the search field slides away or
 * back. After each slide, SetListViewHeight resizes the list to the free screen height. The view
 * model asks for a row redraw through the RefreshDataSet interaction or by setting FetchPositions
 * to true, and the list also redraws whenever scrolling becomes idle.
 */
using Android.OS;
using Android.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.CustomEventArgs;
using Android.Graphics;
using Android.Graphics.Drawables;
using TalsaTix.Fleet.Droid.Views.Navigation;
using TalsaTix.Fleet.Core.Routers;
using ZXing.Mobile;
using MvvmCross.Binding.BindingContext;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Core.Helpers;
using System.Collections.Generic;
using TalsaTix.Fleet.Droid.Converters;
using TalsaTix.Fleet.Droid.Converters.Common;
using Android.Views.Animations;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.ViewModels;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.ViewModels;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using System.Dynamic;
using AndroidX.Core.Content;
using Plugin.CurrentActivity;
using Android.Util;
using TalsaTix.Fleet.Utilities.Constants;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// The fragment is hosted by NavigationFragment, and its content goes into the view with id
    /// tabContentFrame.
    /// </summary>
    [MvxFragmentPresentation(FragmentHostViewType = typeof(NavigationFragment), FragmentContentId = Resource.Id.tabContentFrame)]
    public class FleetOverviewFragment : BaseFragment<FleetOverviewViewModel>, IScrolling
    {
        EditText _searchText;
        MvxListView _listview;
        /// <summary>
        /// How far the search field is moved up when hidden. It starts at 0, so the first
        /// HandleScroll call fills it with the search field's height.
        /// </summary>
        float _scrollDistance = 0;
        /// <summary>
        /// Set only by HandleScrollStateChanged from the change in first visible row. HandleScroll
        /// reads it to choose between showing and hiding the search field.
        /// </summary>
        bool _isScrollingDown = false;
        /// <summary>
        /// Also read by SetListViewHeight, which subtracts the search field's height only while
        /// this is true.
        /// </summary>
        bool _searchBarIsVisible = true;
        bool _isFetchingPositions = false;
        Button _assetsTab;
        Button _driversTab;
        View _view;
        FavouriteCustomAdapter _adapter;
        LinearLayout _subscriptionManagementBanner;
        LinearLayout _assetsLayout;
        TextView _bannerTopText;
        TextView _bannerBottomText;
        TextView _noAssetsTitle;
        TextView _addAssetsText;
        TextView _trackAssetsTitle;
        TextView _trackAssetsSubTitle;
        /// <summary>
        /// The two tab backgrounds are swapped between the assets and drivers buttons by the
        /// IsShowingDrivers bindings below.
        /// </summary>
        Drawable _buttonSelected;
        ColorDrawable _buttonUnSelected;
        ScrollView _noAssetsLayout;
        ImageView _noAssetImage;
        bool subscriptionDisabled = false;

        /// <summary>
        /// First visible row position seen at the previous touch or fling state change. Comparing
        /// the current position with it gives the scroll direction.
        /// </summary>
        int _lastTopVisibleItem;

        protected override int FragmentLayoutId => Resource.Layout.favourite_vehichle_list_v2;

        /// <summary>
        /// Exposes the typed view model through the IScrolling interface.
        /// </summary>
        ITalsatixViewModel IScrolling.ViewModel => ViewModel;

        /// <summary>
        /// Bound from the view model. When it becomes true, the list's ItemClick is cleared so
        /// tapping a row does nothing. Setting it back to false does not restore ItemClick.
        /// </summary>
        public bool SubscriptionDisabled
        {
            get
            {
                return subscriptionDisabled;
            }
            set
            {
                subscriptionDisabled = value;
                if (subscriptionDisabled)
                {
                    _listview.ItemClick = null;
                }
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // _view holds the root view from the base class, and FindViewElements looks up every
            // child from it, so this assignment has to come first.
            _view = base.OnCreateView(inflater, container, savedInstanceState);

            FindViewElements();

            // The adapter is created before the bindings are applied, so any binding that fires
            // during Apply and reaches _adapter (RefreshDataSet, FetchPositions) finds it.
            _adapter = new FavouriteCustomAdapter(Activity, (IMvxAndroidBindingContext)BindingContext,this);
            _listview.Adapter = _adapter;
            BindViewElements();

            // The scroll handlers are attached only after the adapter and the bindings exist,
            // because the idle handler calls _adapter.
            _listview.ScrollStateChanged += HandleScrollStateChanged;
            _listview.Scroll += HandleScroll;
            return _view;
        }

        private void FindViewElements()
        {
            _searchText = _view.FindViewById<EditText>(Resource.Id.txt_search);
            _searchText.SetHintTextColor(Colors.LightGray);

            _listview = _view.FindViewById<MvxListView>(Resource.Id.listview);

            // This may be absent from the layout. BindViewElements checks it for null before
            // binding it.
            _pullRefresher = _view.FindViewById<MvxSwipeRefreshLayout>(Resource.Id.pull_refresher);

            //Tabs
            _assetsTab = _view.FindViewById<Button>(Resource.Id.assetsTab);
            _driversTab = _view.FindViewById<Button>(Resource.Id.driversTab);

            _subscriptionManagementBanner = _view.FindViewById<LinearLayout>(Resource.Id.subscription_management_banner);
            _bannerTopText = _view.FindViewById<TextView>(Resource.Id.sbTopText);
            _bannerBottomText = _view.FindViewById<TextView>(Resource.Id.sbBottomText);

            // A drawable made from the blue colour resource, used as the background of the
            // selected tab.
            _buttonSelected = this.Context.GetDrawable(Resource.Color.talsatixBlue);
            // The unselected tab background is a plain light grey ColorDrawable.
            _buttonUnSelected = new ColorDrawable(new global::Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.lightGrey)));

            _assetsLayout = _view.FindViewById<LinearLayout>(Resource.Id.assetsRootLayout);
            _noAssetsLayout = _view.FindViewById<ScrollView>(Resource.Id.noAssetsView);
            _noAssetsTitle = _view.FindViewById<TextView>(Resource.Id.addAssetsTitle);
            _addAssetsText = _view.FindViewById<TextView>(Resource.Id.addFavText);

            _noAssetImage = _view.FindViewById<ImageView>(Resource.Id.noAssetImage);
            _trackAssetsTitle = _view.FindViewById<TextView>(Resource.Id.trackAssetsTitle);
            _trackAssetsSubTitle = _view.FindViewById<TextView>(Resource.Id.trackAssetsSubTitle);
        }

        private void BindViewElements()
        {
            // None of the bindings in this set take effect until Apply is called at the end of the
            // method.
            var set = this.CreateBindingSet<FleetOverviewFragment, FleetOverviewViewModel>();

            set.Bind(this).For(v => v.RefreshDataSet)
                .To(vm => vm.RefreshDataSet);

            set.Bind(this).For(v => v.IsShowingDrivers)
                .To(vm => vm.SharedContext.IsShowingDrivers);

            set.Bind(this).For(v => v.FetchPositions)
                .To(vm => vm.FetchPositions);

            set.Bind(_searchText).For(x => x.Enabled).To(vm => vm.IsNotLoading);
            set.Bind(_searchText).For(x => x.Hint).To(vm => vm.FilterBoxLocalization);

            set.Bind(this).For(a => a.SubscriptionDisabled).To(vm => vm.SubscriptionDisabled);
            set.Bind(_assetsTab).For(x => x.Text).To(vm => vm.AssetsTabLabel);
            set.Bind(_driversTab).For(x => x.Text).To(vm => vm.DriversTabLabel);
            set.Bind(_bannerTopText).For(x => x.Text).To(vm => vm.SubscriptionBannerTopText);
            set.Bind(_bannerBottomText).For(x => x.Text).To(vm => vm.SubscriptionBannerBottomText);

            // The banner's visibility is derived from its top text. IsLight is read once, here,
            // and passed as the converter parameter, so later changes to it do not reach this
            // binding.
            set.Bind(_subscriptionManagementBanner)
                .For(c => c.BindVisible())
                .To(vm => vm.SubscriptionBannerTopText)
                .WithConversion(new SubscriptionBannerVisibilityConverter(), ViewModel.SharedContext.IsLight);

            // The banner background and both of its text colours all follow SubscriptionState,
            // each through its own converter.
            set.Bind(_subscriptionManagementBanner)
                .For(c => c.BindBackgroundColor())
                .To(vm => vm.SubscriptionState)
                .WithConversion(new SubscriptionBannerBackgroundColorConverter(), null);

            set.Bind(_bannerTopText)
                .For(c => c.BindTextColor())
                .To(vm => vm.SubscriptionState)
                .WithConversion(new SubscriptionBannerTextColorConverter(), null);

            set.Bind(_bannerBottomText)
                .For(c => c.BindTextColor())
                .To(vm => vm.SubscriptionState)
                .WithConversion(new SubscriptionBannerTextColorConverter(), null);

            set.Bind(_assetsTab).For(c => c.BindClick()).To(vm => vm.AssetsCommand);
            set.Bind(_assetsTab).For(c => c.BindVisible()).To(vm => vm.ShowAssetTab);
            // The drivers tab is enabled only when the assets tab is visible, since both follow
            // ShowAssetTab.
            set.Bind(_driversTab).For(c => c.Enabled).To(vm => vm.ShowAssetTab);
            set.Bind(_driversTab).For(c => c.BindClick()).To(vm => vm.DriversCommand);

            //Toggle tab Buttons
            set.Bind(_assetsTab).For(c=>c.Background).To(vm => vm.SharedContext.IsShowingDrivers)
                .WithDictionaryConversion(new Dictionary<bool, Drawable>() {
                    {true, _buttonUnSelected},
                    {false, _buttonSelected }
                }
                ,_buttonUnSelected
                );

            set.Bind(_driversTab).For(c => c.Background).To(vm => vm.SharedContext.IsShowingDrivers)
                .WithDictionaryConversion(new Dictionary<bool, Drawable>() {
                    {true, _buttonSelected},
                    {false, _buttonUnSelected }
                }
                ,_buttonUnSelected
                );

            // The refresh spinner follows IsFetchingPositions. RefreshCommand is assigned directly
            // rather than bound, so the command instance present at this moment is the one that
            // stays in use.
            if (_pullRefresher != null)
            {
                set.Bind(_pullRefresher).For(v => v.Refreshing).To(vm => vm.IsFetchingPositions);
                _pullRefresher.RefreshCommand = ViewModel.RefreshCommand;

                _pullRefresher.SetColorSchemeResources(Resource.Color.talsatixBlueLight, Resource.Color.talsatixBlueDark, Resource.Color.lightGrey, Resource.Color.talsatixWhite);
            }

            set.Bind(_addAssetsText).For(c => c.BindClick()).To(vm => vm.AddFavouriteCommand);

            set.Bind(_noAssetImage).For(c => c.BindClick()).To(vm => vm.AddFavouriteCommand);
            // The empty-view image's drawable is chosen from SubscriptionDisabled through
            // QuicklinksImageConverter, with true as its parameter.
            set.Bind(_noAssetImage).For(c => c.BindDrawableId())
                .To(vm => vm.SubscriptionDisabled)
                .WithConversion(new QuicklinksImageConverter(), true);

            // The two converters are opposites, so the asset list and the empty view are never
            // both visible for the same ShouldShowNoAssetView value.
            set.Bind(_assetsLayout).For(a => a.Visibility).To(vm => vm.ShouldShowNoAssetView).WithConversion<MvvmCross.Plugin.Visibility.MvxInvertedVisibilityValueConverter>();
            set.Bind(_noAssetsLayout).For(a => a.Visibility).To(vm => vm.ShouldShowNoAssetView).WithConversion<MvvmCross.Plugin.Visibility.MvxVisibilityValueConverter>();
            set.Bind(_noAssetsTitle).For(a => a.Text).To(vm => vm.NoVehiclesLabel);
            set.Bind(_addAssetsText).For(a => a.Text).To(vm => vm.AddVehicleNoVehicleLabel);
            // The add-assets text is light pink when the subscription is disabled and black
            // otherwise. No fallback colour is given.
            set.Bind(_addAssetsText).For(a => a.BindTextColor()).To(vm => vm.SubscriptionDisabled)
                .WithDictionaryConversion(new Dictionary<bool, global::Android.Graphics.Color>() {
                    {true, new global::Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.talsatixPinkLight))},
                    {false, new global::Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.talsatixBlack)) }
                });

            set.Bind(_trackAssetsTitle).For(a => a.Text).To(vm => vm.TrackVehicleLabel);
            set.Bind(_trackAssetsSubTitle).For(a => a.Text).To(vm => vm.TrackVehicleSubLabel);

            set.Apply();
        }

        /// <summary>
        /// Each resume recomputes the list height and marks the Assets tab as the active one.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            SetListViewHeight();
            this.SetActiveTab(TabRoute.Assets);
        }

        /// <summary>
        /// TranslateAnimation takes offsets relative to the view's own position. A 10 ms duration
        /// makes each move look practically immediate.
        /// </summary>
        public  void ShowSearchBar()
        {
            _searchBarIsVisible = true;

            TranslateAnimation moveListDown = new TranslateAnimation(_listview.GetX(), _listview.GetX(), _listview.GetY(), 0);
            moveListDown.Duration = 10;
            moveListDown.FillAfter = true;
            _listview.StartAnimation(moveListDown);

            // The search field is made visible before its animation starts and before the height
            // is recalculated, so its space is counted again.
            _searchText.Visibility = ViewStates.Visible;
            TranslateAnimation moveSearchUp = new TranslateAnimation(_searchText.GetX(), _searchText.GetX(), _searchText.GetY(), 0);
            moveSearchUp.Duration = 10;
            moveSearchUp.FillBefore = true;

            SetListViewHeight();

            _searchText.StartAnimation(moveSearchUp);

        }

        /// <summary>
        /// The search field slides up by _scrollDistance and stays there (FillAfter). It is then
        /// set to Gone, so the layout no longer reserves its space.
        /// </summary>
        public void HideSearchBar()
        {
            _searchBarIsVisible = false;

            TranslateAnimation moveSearchUp = new TranslateAnimation(_searchText.GetX(), _searchText.GetX(), _searchText.GetY(), -_scrollDistance);
            moveSearchUp.Duration = 10;
            moveSearchUp.FillAfter = true;
            _searchText.StartAnimation(moveSearchUp);

            _searchText.Visibility = ViewStates.Gone;
            // The list is moved toward the search field's former vertical position, filling the
            // gap left by the hidden field.
            TranslateAnimation moveListUp = new TranslateAnimation(_listview.GetX(), _listview.GetX(), _listview.GetY(), _searchText.GetY());
            moveListUp.Duration = 10;
            moveListUp.FillAfter = true;

            SetListViewHeight();

            _listview.StartAnimation(moveListUp);
        }

        /// <summary>
        /// Runs on every scroll callback. The first block runs while _scrollDistance is still 0, or
        /// at most 1 because the field has not been measured. It resets the state to visible and
        /// scrolling down and captures the search field's height.
        /// </summary>
        private void HandleScroll(object sender, AbsListView.ScrollEventArgs e)
        {
            if (_scrollDistance <= 1)
            {
                _searchBarIsVisible = true;
                _isScrollingDown = true;
                _scrollDistance = _searchText.Height;
            }

            // Direction comes only from HandleScrollStateChanged. This call shows or hides the bar
            // only when its state disagrees with that direction.
            if (_isScrollingDown)
            {
                if (!_searchBarIsVisible)
                {
                    ShowSearchBar();
                }
            }
            else if (!_isScrollingDown) //if scrolling up
            {
                if (_searchBarIsVisible)
                {
                    HideSearchBar();
                }
            }
        }

        /// <summary>
        /// IsScrolling becomes true on every state change and stays true until the list reports
        /// Idle.
        /// </summary>
        void HandleScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            IsScrolling = true;

            if (e.View.Id == _listview.Id)
            {
                int topVisibleItem;

                switch (e.ScrollState)
                {
                    case ScrollState.Idle:

                        IsScrolling = false;
                        // When scrolling stops, the adapter is told to redraw all of its rows.
                        _adapter.NotifyDataSetChanged();
                        return;

                    case ScrollState.TouchScroll:
                    case ScrollState.Fling:

                        // Example: the last top position was 2 and the current one is 4. This sets
                        // _isScrollingDown to false, hides a visible search field and stores 4.
                        // Equal positions leave the direction unchanged.
                        topVisibleItem = _listview.FirstVisiblePosition;

                        if (topVisibleItem > _lastTopVisibleItem)
                        {
                            _isScrollingDown = false;

                            if (_searchBarIsVisible)
                            {
                                HideSearchBar();
                            }
                        }
                        else if (topVisibleItem < _lastTopVisibleItem)
                        {
                            _isScrollingDown = true;
                            if (!_searchBarIsVisible)
                            {
                                ShowSearchBar();
                            }
                        }

                        _lastTopVisibleItem = topVisibleItem;
                        break;
                }
            }
        }

        IMvxInteraction _refreshDataSet;

        /// <summary>
        /// Bound to the view model's interaction. The setter unsubscribes from the previous
        /// interaction before subscribing to the new one, so only one handler is attached at a
        /// time. It expects a non-null value.
        /// </summary>
        public IMvxInteraction RefreshDataSet
        {
            get => _refreshDataSet;
            set
            {
                if (_refreshDataSet != null)
                    _refreshDataSet.Requested -= OnRefreshDataSetInteractionRequested;

                _refreshDataSet = value;
                _refreshDataSet.Requested += OnRefreshDataSetInteractionRequested;
            }
        }

        /// <summary>
        /// Each request from the view model redraws the list rows.
        /// </summary>
        private void OnRefreshDataSetInteractionRequested(object sender, EventArgs e)
        {
            _adapter.NotifyDataSetChanged();
        }

        /// <summary>
        /// The setter only records the bound value. Tab visuals come from the Background bindings
        /// instead.
        /// </summary>
        bool _isShowingDrivers;
        MvxSwipeRefreshLayout _pullRefresher;
        bool _fetchPositions;
        public bool IsShowingDrivers
        {
            get => _isShowingDrivers;
            set
            {
                _isShowingDrivers = value;
            }
        }

        public bool IsScrolling { get; set; }

        /// <summary>
        /// Only a true value triggers a row redraw. False is just stored.
        /// </summary>
        public bool FetchPositions
        {
            get => _fetchPositions;
            set
            {
                _fetchPositions = value;
                if (_fetchPositions)
                {
                    _adapter.NotifyDataSetChanged();
                }
            }
        }

        /// <summary>
        /// The list height is the screen height minus the toolbar, tab bar and status bar heights
        /// taken from NavigationActivity. The search field's measured height is also subtracted
        /// while it is visible. Example: 1920 − 168 − 147 − 63 − 140 = 1402 pixels with the field
        /// shown, and 1542 without it.
        /// </summary>
        private void SetListViewHeight()
        {
            DisplayMetrics displayMetrics = new DisplayMetrics();
            IWindowManager windowManager = Activity.BaseContext.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            windowManager.DefaultDisplay.GetMetrics(displayMetrics);

            int listViewHeight = 0;
            if (_searchBarIsVisible)
            {
                // Before the search field has been measured, MeasuredHeight is 0, so nothing is
                // subtracted for it.
                listViewHeight = displayMetrics.HeightPixels - NavigationActivity.Instance.ToolbarHeight - NavigationActivity.Instance.TabBarHeight - NavigationActivity.Instance.StatusBarHeight - this._searchText.MeasuredHeight;                
            }
            else
            {
                listViewHeight = displayMetrics.HeightPixels - NavigationActivity.Instance.ToolbarHeight - NavigationActivity.Instance.TabBarHeight - NavigationActivity.Instance.StatusBarHeight;
            }

            var layoutParams = _listview.LayoutParameters;
            layoutParams.Height = listViewHeight;
            // Assigning LayoutParameters back to the list makes it lay itself out again at the new
            // height.
            _listview.LayoutParameters = layoutParams;
        }
    }
}
