/*
 * Shows the notifications list in the tab content frame of the navigation fragment. Its views are
 * bound to NotificationsViewModel through MvvmCross. OnCreateView first looks up the views and
 * builds the adapter and scroll listener, then binds them, so every field must be assigned before
 * binding runs. The view model controls the fragment through the bindable properties
 * NotificationReceived, EditMode and IsListSet, and each reacts as its value changes. OnResume
 * filters the list again and sizes the recycler view to fit the screen.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using TalsaTix.Fleet.Language;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using TalsaTix.Fleet.Core.Routers;
using TalsaTix.Fleet.Core.ViewModels;
using TalsaTix.Fleet.Core.ViewModels.Notifications;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Converters;
using TalsaTix.Fleet.Droid.Views.Navigation;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Plugin.Color.Platforms.Android.Binding;
using MvvmCross.Plugin.Visibility;

namespace TalsaTix.Fleet.Droid.Views.Notifications
{
    [MvxFragmentPresentation(FragmentHostViewType = typeof(NavigationFragment), FragmentContentId = Resource.Id.tabContentFrame)]
    public class NotificationsFragment : BaseFragment<NotificationsViewModel>, IScrolling
    {
        private EditText _searchText;
        private MvxRecyclerView _listview;
        private LinearLayout _noNotificationsLayout;
        private MvxSwipeRefreshLayout _refresh;
        private TextView _noEventsTitle;
        private TextView _addRuleText;
        private TextView _trackAssetsTitle;
        private ImageView _noNotificationsImage;
        private TextView _trackAssetsSubTitle;
        private TextView _trackAssetsSubSubTitle;
        private LinearLayout _notificationsView;
        /// <summary>
        /// Chooses which height formula SetListViewHeight uses; when true, a second toolbar height
        /// is subtracted.
        /// </summary>
        private bool _searchBarIsVisible;
        private View _view;
        private NotificationsAdapter _adapter;
        private bool _hasLoaded;
        private TextView _notificationsCountBar;
        private LinearLayout _focus;
        public AndroidX.AppCompat.Widget.Toolbar Toolbar;
        bool isListSet;
        bool _notificationReceived;
        bool _editMode;

        protected override int FragmentLayoutId => Resource.Layout.fragment_notifications;

        ITalsatixViewModel IScrolling.ViewModel => ViewModel;

        /// <summary>
        /// Bound to the view model's IsListSet. Setting it to true attaches the adapter again. The
        /// first visible position is read before SetAdapter and scrolled back to afterwards, so the
        /// user keeps their place in the list.
        /// </summary>
        public bool IsListSet
        {
            get
            {
                return isListSet;
            }
            set
            {
                isListSet = value;
                if (isListSet)
                {
                    // The cast depends on the LinearLayoutManager assigned in FindViewElements.
                    var firstVisiblePosition = ((LinearLayoutManager)_listview.GetLayoutManager()).FindFirstVisibleItemPosition();
                    _listview.SetAdapter(_adapter);
                    _listview.ScrollToPosition(firstVisiblePosition);
                }
            }
        }
        private TextView _viewTitle;

        /// <summary>
        /// Works as a one-shot trigger. True starts a fetch and then clears the field, so a later
        /// true fires again. Setting it to false only stores the value.
        /// </summary>
        public bool NotificationReceived
        {
            get { return _notificationReceived; }
            set
            {
                _notificationReceived = value;

                if (!_notificationReceived)
                    return;

                // If the application is in the background, the method returns early and the field
                // stays true, so the getter still reports a pending notification.
                if (!(Activity.Application as MainApplication).IsInForeground)
                    return;

                if (_notificationReceived)
                    ViewModel.FetchNotifications(false);

                _notificationReceived = false;
            }
        }

        /// <summary>
        /// Reacts only to changes of state. Going from false to true redraws every row through the
        /// adapter. Going from true to false calls BackToNormalMode. Setting the same value again
        /// does nothing. The field is written last, so the getter still returns the old mode while
        /// those calls run.
        /// </summary>
        public bool EditMode
        {
            get { return _editMode; }
            set
            {
                if (!_editMode && value)
                    _adapter.NotifyDataSetChanged();

                if (_editMode && !value)
                    BackToNormalMode();

                _editMode = value;
            }
        }

        /// <summary>
        /// HasOptionsMenu is set before the base call inflates the layout. FindViewElements must
        /// run before BindViewElements because the bindings target the fields it assigns.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            HasOptionsMenu = true;

            _view = base.OnCreateView(inflater, container, savedInstanceState);

            FindViewElements();
            BindViewElements();
            return _view;
        }

        private void BindViewElements()
        {
            var set = this.CreateBindingSet<NotificationsFragment, NotificationsViewModel>();

            set.Bind(this).For(v => v.NotificationReceived).To(vm => vm.NotificationReceived);
            set.Bind(this).For(v => v.EditMode).To(vm => vm.EditMode);

            // The count bar is visible only while edit mode is on.
            set.Bind(_notificationsCountBar).For(v => v.BindVisible()).To(vm => vm.EditMode);

            set.Bind(_searchText).For(v => v.Enabled).To(vm => vm.IsNotLoading);
            set.Bind(_listview).For(v => v.ItemsSource).To(vm => vm.FilteredList);
            set.Bind(_listview).For(v => v.Selected).To(vm => vm.SelectedItem);
            set.Bind(_listview).For(v => v.ItemClick).To(vm => vm.SelectCommand);
            set.Bind(this).For(v => v.IsListSet).To(vm => vm.IsListSet);

            set.Bind(_trackAssetsSubSubTitle).For(v => v.Text).To(vm => vm.NotificationsSubText3);
            _trackAssetsSubTitle.Text = LanguageResolver.TrackVehicleTitle;

            set.Bind(_noEventsTitle).For(v => v.Text).To(vm => vm.NoEventNotificationsTitle);
            set.Bind(_addRuleText).For(v => v.Text).To(vm => vm.NoEventNotificationsSubTitle);
            set.Bind(_addRuleText).For(v => v.BindClick()).To(vm => vm.ClickableTextImageCommand);
            // Maps SubscriptionDisabled to a color: true gives the white resource and false gives
            // the cello resource.
            set.Bind(_addRuleText).For(v => v.BindTextColor()).To(vm => vm.SubscriptionDisabled)
                .WithDictionaryConversion(new Dictionary<bool, Color>()
                {
                    {  true, new Color(ContextCompat.GetColor(Activity, Resource.Color.white)) },
                    {  false, new Color(ContextCompat.GetColor(Activity, Resource.Color.cello)) },
                });
            set.Bind(_viewTitle).For(v => v.Text).To(vm => vm.NoEventNotificationsTitle);

            // Both layouts are driven by the same flag, one with the plain converter and one with
            // the inverted converter. As a result, exactly one of them is visible at a time.
            set.Bind(_noNotificationsLayout).For(v => v.Visibility).To(vm => vm.ShouldShowNoNotificationsNoEventNotificationsView).WithConversion<MvxVisibilityValueConverter>();
            set.Bind(_notificationsView).For(v => v.Visibility).To(vm => vm.ShouldShowNoNotificationsNoEventNotificationsView).WithConversion<MvxInvertedVisibilityValueConverter>();

            set.Bind(_trackAssetsSubSubTitle).For(v => v.Visibility).To(vm => vm.ShouldShowEventNotificationSubTitle).WithConversion<MvxVisibilityValueConverter>();
            set.Bind(_trackAssetsSubTitle).For(v => v.Visibility).To(vm => vm.ShouldShowEventNotificationSubTitle).WithConversion<MvxVisibilityValueConverter>();
            set.Bind(_trackAssetsTitle).For(v => v.Visibility).To(vm => vm.NoAssetsForOrgAndUserCanCreateAssets).WithConversion<MvxInvertedVisibilityValueConverter>();

            // NoAssetsForOrgAndUserCanCreateAssets is passed as the converter parameter. It is
            // read once when the binding is created, so later changes to it do not update the
            // image.
            set.Bind(_noNotificationsImage).For(v => v.BindDrawableId()).To(vm => vm.SubscriptionDisabled).WithConversion(new QuicklinksImageConverter(), ViewModel.NoAssetsForOrgAndUserCanCreateAssets);
            set.Bind(_noNotificationsImage).For(v => v.BindClick()).To(vm => vm.ClickableTextImageCommand);
            set.Bind(_refresh).For(v => v.Refreshing).To(vm => vm.IsRefreshing);

            // No binding in the set takes effect until Apply runs.
            set.Apply();
        }

        /// <summary>
        /// Besides looking up views, this method attaches the layout manager, the refresh command
        /// and colors, the adapter and the scroll listener. BindViewElements depends on all of
        /// these.
        /// </summary>
        private void FindViewElements()
        {
            _focus = _view.FindViewById<LinearLayout>(Resource.Id.focus);
            _searchText = _view.FindViewById<EditText>(Resource.Id.search_text);
            // The toolbar belongs to the hosting activity, so it is looked up there and not in the
            // fragment's own view.
            Toolbar = Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            _listview = _view.FindViewById<MvxRecyclerView>(Resource.Id.listView);
            _listview.SetLayoutManager(new LinearLayoutManager(Context));
            _noNotificationsLayout = _view.FindViewById<LinearLayout>(Resource.Id.no_notifications_layout);
            _refresh = _view.FindViewById<MvxSwipeRefreshLayout>(Resource.Id.refreshView);

            // Only the refresh layout is null-checked. Every other lookup is used as if it exists.
            if (_refresh != null)
            {
                _refresh.RefreshCommand = ViewModel.RefreshCommand;
                _refresh.SetColorSchemeResources(Resource.Color.talsatix_blue, Resource.Color.green, Resource.Color.orange_active, Resource.Color.green_dark);
            }

            // The adapter receives the binding context and this fragment. The lambda builds each
            // row's view holder.
            _adapter = new NotificationsAdapter(BindingContext, this, (v, b) => new NotificationsViewHolder(v, b));
            _listview.Adapter = _adapter;

            // When scrolling stops, the adapter gets a Reset notification so every visible row
            // rebinds. LoadMoreAction asks the view model for more items with the same argument
            // that NotificationReceived uses.
            var scrollDetector = new ScrollDetector
            {
                ScrolledAction = isScrolling =>
                {
                    IsScrolling = isScrolling;
                    if (!isScrolling)
                    {
                        _adapter.NotifyDataSetChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    }
                },
                LoadMoreAction = () =>
                {
                    ViewModel.FetchNotifications(false);
                }
            };

            _listview.AddOnScrollListener(scrollDetector);

            _addRuleText = _view.FindViewById<TextView>(Resource.Id.addRuleText);
            _noNotificationsImage = _view.FindViewById<ImageView>(Resource.Id.no_notifications_image);

            _noEventsTitle = _view.FindViewById<TextView>(Resource.Id.noEventsTitle);
            _trackAssetsTitle = _view.FindViewById<TextView>(Resource.Id.trackAssetsTitle);
            _trackAssetsSubTitle = _view.FindViewById<TextView>(Resource.Id.trackAssetsSubTitle);
            _trackAssetsSubTitle.Text = LanguageResolver.TrackVehicleTitle;
            _trackAssetsSubSubTitle = _view.FindViewById<TextView>(Resource.Id.trackAssetsSubSubTitle);

            _notificationsCountBar = _view.FindViewById<TextView>(Resource.Id.notificationCountText);
            _notificationsView = _view.FindViewById<LinearLayout>(Resource.Id.notifications_view);

            _viewTitle = _view.FindViewById<TextView>(Resource.Id.viewHeaderTitle);
        }

        /// <summary>
        /// Written by the scroll detector and exposed to other code through IScrolling.
        /// </summary>
        public bool IsScrolling { get; set; }
        /// <summary>
        /// On every resume, this method moves focus to the _focus layout, filters the list again,
        /// clears _hasLoaded, recalculates the list height and marks the notifications tab as
        /// active.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            _focus.RequestFocus();
            ViewModel.FilterNotificationsList();
            _hasLoaded = false;

            SetListViewHeight();
            this.SetActiveTab(TabRoute.Notifications);
        }

        /// <summary>
        /// Runs when edit mode turns off. It filters the list again and then clears the selections
        /// in the view model.
        /// </summary>
        private void BackToNormalMode()
        {
            ViewModel.FilterNotificationsList();
            ViewModel.ClearSelections();
        }

        /// <summary>
        /// Computes the list height as the screen height minus the toolbar height (counted twice
        /// when the search bar is visible), the status bar height and the search field height. For
        /// example, a 1920 px screen with a 168 px toolbar, a 72 px status bar and a 120 px search
        /// field gives 1560 px, or 1392 px with the search bar visible. MeasuredHeight is 0 until
        /// the search field has been measured.
        /// </summary>
        private void SetListViewHeight()
        {
            DisplayMetrics displaymetrics = new DisplayMetrics();
            // The window manager comes from the activity's base context and is cast to the managed
            // interface so its default display can be queried.
            Android.Views.IWindowManager windowManager = Activity.BaseContext.GetSystemService(Context.WindowService).JavaCast<Android.Views.IWindowManager>();
            windowManager.DefaultDisplay.GetMetrics(displaymetrics);
            int height = 0;

            if (_searchBarIsVisible)
            {
                height = displaymetrics.HeightPixels - NavigationActivity.Instance.ToolbarHeight * 2 - NavigationActivity.Instance.StatusBarHeight - _searchText.MeasuredHeight;
            }
            else
            {
                height = displaymetrics.HeightPixels - NavigationActivity.Instance.ToolbarHeight - NavigationActivity.Instance.StatusBarHeight - _searchText.MeasuredHeight;
            }

            // The parameters object is edited and then assigned back, so the view takes the new
            // height.
            ViewGroup.LayoutParams parameters = _listview.LayoutParameters;  

            parameters.Height = height;
            _listview.LayoutParameters = parameters;
        }
    }
}
