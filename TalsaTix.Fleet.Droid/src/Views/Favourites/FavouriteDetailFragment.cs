/*
 * Shows the detail screen for one favourite and keeps its views in step with the view model
 * through MvvmCross bindings. OnCreateView looks up every view, sets up the list adapter, scroll
 * handlers and pull-to-refresh, then binds text, visibility, clicks and icons. It also binds three
 * properties on the fragment itself, whose setters turn status strings and a flag into drawables
 * or visibility. Two floating buttons open and close a cost/fuel bar by animating its width. List
 * scroll events track the scroll direction, flip a bar-visibility flag, and ask the view model for
 * more trips once the last row is fully on screen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Android.Animation;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.SwipeRefreshLayout.Widget;
using Microsoft.AppCenter.Analytics;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Controls;
using TalsaTix.Fleet.Droid.Extensions;
using TalsaTix.Fleet.Language;
using TalsaTix.Fleet.Utilities;
using TalsaTix.Fleet.Utilities.Platform.Application;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Plugin.Visibility;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace TalsaTix.Fleet.Droid.Views.Favourites
{
    /// <summary>
    /// Presented inside the navigation container's content frame and added to the back stack, so
    /// Back returns to the screen that opened it.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.content_frame, addToBackStack: true)]
    public class FavouriteDetailFragment : BaseFragment<FavouriteDetailViewModel>, FloatingActionButton.IOnCheckedChangeListener
    {
        protected override int FragmentLayoutId => Resource.Layout.fragment_fav_detail;

        /// <summary>
        /// These view references are set in OnCreateView and are null before it runs; the bound
        /// property setters below write to them, so the lookups must finish before
        /// bindingSet.Apply.
        /// </summary>
        private LinearLayout _favLayout;
        private LinearLayout _backgroundStatus;
        private LinearLayout _associate;
        private ImageView _associateIcon;
        private FFImageLoading.Cross.MvxCachedImageView _profilePic;
        private FFImageLoading.Cross.MvxCachedImageView _statusimage;
        private TextView _name;
        private TextView _description;
        private TextView _position;
        private TextView _timestamp;
        private ImageView _carPic;
        private ImageView _favouriteArrow;
        private TextView _maxSpeed;
        private TextView _direction;
        private TextView _notrips;
        private ImageView _ignitionStatus;
        private ImageView _associateArrow;
        private MvxListView _detailListView;
        private FloatingActionButton _fabFavDetails;
        private FloatingActionButton _fabFavDetailsClose;
        private LinearLayout _costFuelBar;
        private Button _costsButton;
        private ProgressBar _smallProgressBar;
        private MvxSwipeRefreshLayout _pullRefresher;


        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Every later FindViewById call searches the root view returned by the base class.
            var rootView = base.OnCreateView(inflater, container, savedInstanceState);
            _detailListView = rootView.FindViewById<MvxListView>(Resource.Id.list_fav_details);
            // The adapter gets the fragment's binding context, cast to the Android binding context
            // type, along with this fragment, so each list row can bind against the same context.
            _detailListView.Adapter = new TripDetailCustomAdapter(Activity, (IMvxAndroidBindingContext)BindingContext, this);
            _detailListView.ScrollStateChanged += HandleScrollStateChanged;
            _detailListView.Scroll += HandleScroll;
            _backgroundStatus = rootView.FindViewById<LinearLayout>(Resource.Id.ll_background_status);
            _profilePic = rootView.FindViewById<FFImageLoading.Cross.MvxCachedImageView>(Resource.Id.img_fav_profile);
            _name = rootView.FindViewById<TextView>(Resource.Id.tv_profile_name);
            _notrips = rootView.FindViewById<TextView>(Resource.Id.tv_no_trips);
            _description = rootView.FindViewById<TextView>(Resource.Id.tv_fav_vehicle_description);
            _position = rootView.FindViewById<TextView>(Resource.Id.tv_fav_position);
            _timestamp = rootView.FindViewById<TextView>(Resource.Id.tv_moving_since);
            _carPic = rootView.FindViewById<ImageView>(Resource.Id.iv_car_status);
            _favouriteArrow = rootView.FindViewById<ImageView>(Resource.Id.img_fav_arrow);
            _maxSpeed = rootView.FindViewById<TextView>(Resource.Id.tv_fav_maxspeed);
            _direction = rootView.FindViewById<TextView>(Resource.Id.tv_direction);
            _ignitionStatus = rootView.FindViewById<ImageView>(Resource.Id.iv_ignition_status);
            _associate = rootView.FindViewById<LinearLayout>(Resource.Id.ll_associate);
            _associateIcon = rootView.FindViewById<ImageView>(Resource.Id.img_associate_icon);
            _associateArrow = rootView.FindViewById<ImageView>(Resource.Id.img_associate_arrow);
            _favLayout = rootView.FindViewById<LinearLayout>(Resource.Id.ll_fav_layout);
            _statusimage = rootView.FindViewById<FFImageLoading.Cross.MvxCachedImageView>(Resource.Id.img_fav_imagestatus);
            _fabFavDetails = rootView.FindViewById<FloatingActionButton>(Resource.Id.fab_fav_details);
            _fabFavDetailsClose = rootView.FindViewById<FloatingActionButton>(Resource.Id.fab_fav_details_close);
            _costFuelBar = rootView.FindViewById<LinearLayout>(Resource.Id.ll_share_button_bar);
            _costsButton = rootView.FindViewById<Button>(Resource.Id.btn_costs);
            _smallProgressBar = rootView.FindViewById<ProgressBar>(Resource.Id.pg_progressBar_small);
            _pullRefresher = rootView.FindViewById<MvxSwipeRefreshLayout>(Resource.Id.pullRefresher);
            // Pulling down runs the view model's RefreshCommand; the binding to IsFetchingHistory
            // further down keeps the spinner showing while history loads.
            _pullRefresher.RefreshCommand = ViewModel.RefreshCommand;
            _pullRefresher.SetColorSchemeResources(Resource.Color.colorAccent, Resource.Color.colorPrimary, Resource.Color.cardview_dark_background, Resource.Color.yellow);
            // Both buttons report to this fragment; OnCheckedChanged tells them apart by view id.
            _fabFavDetails.SetOnCheckedChangeListener(this);
            _fabFavDetailsClose.SetOnCheckedChangeListener(this);

            var bindingSet = this.CreateBindingSet<FavouriteDetailFragment, FavouriteDetailViewModel>();
            bindingSet.Bind(_profilePic).For(v => v.BindAssetImage()).To(vm => vm.Favourite);

            bindingSet.Bind(_backgroundStatus).For(v => v.BindClick()).To(vm => vm.FavouriteShowMapCommand);

            bindingSet.Bind(_name).For(v => v.Text).To(vm => vm.Favourite.Name);

            bindingSet.Bind(_description).For(v => v.Text).To(vm => vm.Favourite.Description);

            bindingSet.Bind(_position).For(v => v.Text).To(vm => vm.Favourite.Address);

            bindingSet.Bind(_timestamp).For(v => v.Text).To(vm => vm.Favourite.LastSeen);

            // The bool-to-visibility converter shows the last-seen text only while
            // IsLastSeenVisible is true.
            bindingSet.Bind(_timestamp).For(v => v.Visibility).To(vm => vm.Favourite.IsLastSeenVisible).WithConversion<MvxVisibilityValueConverter>();

            bindingSet.Bind(_maxSpeed).For(v => v.Text).To(vm => vm.Favourite.MaxSpeed);

            bindingSet.Bind(_direction).For(v => v.Text).To(vm => vm.Favourite.Direction);

            bindingSet.Bind(_associate).For(v => v.BindClick()).To(vm => vm.AssociatedSelectedCommand);

            // The associate row is clickable only while Associated is true, and the next binding
            // shows its arrow under the same condition.
            bindingSet.Bind(_associate).For(v => v.Enabled).To(vm => vm.Associated);

            bindingSet.Bind(_associateArrow).For(v => v.Visibility).To(vm => vm.Associated).WithConversion<MvxVisibilityValueConverter>();

            bindingSet.Bind(_favouriteArrow).For(v => v.Visibility).To(vm => vm.Favourite.HasPosition).WithConversion<MvxVisibilityValueConverter>();

            // The icon is chosen by IsDriver: true maps to the user icon and false to the
            // associate icon.
            bindingSet.Bind(_associateIcon).For(v => v.BindDrawableId()).To(vm => vm.Favourite.IsDriver).WithDictionaryConversion(new Dictionary<bool, int> {
                {false, Resource.Drawable.icon_associate },
                {true, Resource.Drawable.icon_fav_detail_user  }
                });

            // These three bindings target properties on the fragment, so each change in the view
            // model runs a setter that updates a view directly.
            bindingSet.Bind(this).For(v => v.IgnitionImage).To(vm => vm.Favourite.IgnitionStatus);

            bindingSet.Bind(this).For(v => v.NoTripData).To(vm => vm.NoTripDataVisible);

            bindingSet.Bind(this).For(v => v.MovementStatus).To(vm => vm.Favourite.MovementStatus);

            bindingSet.Bind(_fabFavDetails).For(v => v.BindVisible()).To(vm => vm.CanCreateCostOrFuel);

            bindingSet.Bind(_pullRefresher).For(v => v.Refreshing).To(vm => vm.IsFetchingHistory);

            bindingSet.Bind(_smallProgressBar).For(v => v.BindVisible()).To(vm => vm.IsFetchingPositions);

            // Nothing is bound until Apply runs, so it must come after every Bind call.
            bindingSet.Apply();

            // Runs once for each view creation and reads Favourite directly; later changes to
            // Favourite do not redraw the car picture.
            InitialiseImages();

            return rootView;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Trip data is reloaded on resume only while the view model sets ForceRefreshTripData.
            if (ViewModel.ForceRefreshTripData)
                ViewModel.RefreshTripData();
        }

        /// <summary>
        /// Vibrates, then picks the start and end widths from the button's id. The open button
        /// animates the bar from its current width to the full fragment width. For example, a bar
        /// at 0 on a 1080-pixel view grows from 0 to 1080 over 250 ms. The close button animates
        /// from the full width back to 0. Each branch also swaps which of the two buttons is
        /// visible; any other id animates from 0 to 0.
        /// </summary>
        public void OnCheckedChanged(FloatingActionButton fabView, bool isChecked)
        {
            ViewModel.UserInteraction.Vibrate();
            int startWidth, endWidth;
            if (fabView.Id == Resource.Id.fab_fav_details)
            {
                startWidth = _costFuelBar.Width;
                endWidth = View.Width;
                _fabFavDetails.Visibility = ViewStates.Gone;
                _fabFavDetailsClose.Visibility = ViewStates.Visible;
            }
            else if (fabView.Id == Resource.Id.fab_fav_details_close)
            {
                startWidth = View.Width;
                endWidth = 0;
                _fabFavDetailsClose.Visibility = ViewStates.Gone;
                _fabFavDetails.Visibility = ViewStates.Visible;
            }
            else
            {
                endWidth = 0;
                startWidth = 0;
            }

            ValueAnimator animatorWidth = ValueAnimator.OfInt(startWidth, endWidth);
            animatorWidth.SetDuration(250);

            // On each frame the animated width is written into the bar's layout params, and the
            // params are assigned back so that layout picks up the new width.
            animatorWidth.Update += (s, ev) =>
            {
                int width = (int)animatorWidth.AnimatedValue;
                ViewGroup.LayoutParams layoutParams = _costFuelBar.LayoutParameters;
                layoutParams.Width = width;
                _costFuelBar.LayoutParameters = layoutParams;
            };

            animatorWidth.Start();
        }

        private bool _noTripData = false;
        /// <summary>
        /// Bound to NoTripDataVisible; true shows the no-trips label and false removes it from
        /// layout with Gone.
        /// </summary>
        public bool NoTripData
        {
            get => _noTripData;
            set { _noTripData = value;
                _notrips.Visibility = _noTripData ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        private string _movementStatus;
        /// <summary>
        /// Bound to the favourite's MovementStatus string. Null or empty is treated as Unknown. The
        /// string is parsed with Enum.Parse, which is case-sensitive and throws for text that names
        /// no MovingStatus member. Moving, Stopped and Idle each set their own car image. Any other
        /// member, Unknown included, leaves the previous image in place.
        /// </summary>
        public string MovementStatus
        {
            get => _movementStatus;
            set
            {
                if (string.IsNullOrEmpty(value))
                    value = MovingStatus.Unknown.ToString();

                _movementStatus = value;
                switch ((MovingStatus)Enum.Parse(typeof(MovingStatus), value))
                {
                    case MovingStatus.Moving:
                        _statusimage.SetImageResource(Resource.Drawable.icCarMoving);
                        break;
                    case MovingStatus.Stopped:
                        _statusimage.SetImageResource(Resource.Drawable.icCarStopped);
                        break;
                    case MovingStatus.Idle:
                        _statusimage.SetImageResource(Resource.Drawable.icCarIdle);
                        break;
                }
            }
        }

        private string _ignitionImage;

        /// <summary>
        /// Bound to the favourite's IgnitionStatus. Null is ignored and keeps the current
        /// background. Otherwise the lowercased text is searched for "on": "ON" selects InputValue
        /// and "Off" selects Input.
        /// </summary>
        public string IgnitionImage
        {
            get => _ignitionImage;
            set
            {
                if (value == null)
                    return;

                _ignitionImage = value;

                var resId = _ignitionImage != null && _ignitionImage.ToLowerInvariant().Contains("on")
                    ? Resource.Drawable.InputValue
                    : Resource.Drawable.Input;

                _ignitionStatus.SetBackgroundResource(resId);
            }
        }

        /// <summary>
        /// Draws the favourite's icon as an SVG into the car image. It returns early when there is
        /// no view model or favourite. The view is switched to a software layer before the picture
        /// drawable built from the SVG is set.
        /// </summary>
        private void InitialiseImages()
        {
            var viewModel = ViewModel;

            if (viewModel?.Favourite == null)
                return;

            _carPic.SetLayerType(LayerType.Software, null);

            _carPic.SetBackgroundColor(Color.White);

            // Drivers always use the "person" icon key and the "grey" colour key; other favourites
            // use their own Icon and IconColor keys.
            var favIconKey = viewModel.Favourite.IsDriver ? "person" : viewModel.Favourite.Icon;
            var favIconColorKey = viewModel.Favourite.IsDriver ? "grey" : viewModel.Favourite.IconColor;

            // The value of the first entry whose key matches is taken; when no key matches,
            // FirstOrDefault yields null and the default icon or colour is used.
            var filename = AssetIcon.AssetIcons().Where(s => s.Key == favIconKey).Select(s => s.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIcon.Value;
            var fillColorHex = AssetIcon.AssetIconColours().Where(s => s.Key == favIconColorKey).Select(s => s.Value).FirstOrDefault() ?? AssetIcon.DefaultAssetIconColour.Value;

            // Both colours are parsed as 32-bit hex into an int; a value with its top bit set
            // comes out negative, which matches the packed ARGB layout of Android colours.
            var strokeColor = int.Parse("FF231f20", NumberStyles.HexNumber);
            var fillColor = int.Parse(fillColorHex, NumberStyles.HexNumber);

            // The parser loads the SVG file from the app assets and draws it with the stroke and
            // fill colours given as ints.
            var svg = Com.Sollaza.Svgandroid.SVGParser.GetSVGFromAsset(Activity.Assets, filename, strokeColor, fillColor);

            // Sizes are raw pixel values. A driver gets 55x55, but on phones the next block sets
            // 30x30 afterwards, so on a phone both drivers and vehicles end up 30x30.
            if (viewModel.Favourite.IsDriver)
            {
                var carParams = (LinearLayout.LayoutParams)_carPic.LayoutParameters;
                carParams.Width = 55;
                carParams.Height = 55;
                _carPic.LayoutParameters = carParams;
            }
            var appConfiguration = Mvx.Resolve<IApplicationConfiguration>();
            if (appConfiguration.GetDeviceType() == DeviceType.Phone)
            {
                var carParams = (LinearLayout.LayoutParams)_carPic.LayoutParameters;
                carParams.Width = 30;
                carParams.Height = 30;
                _carPic.LayoutParameters = carParams;
            }

            _carPic.SetImageDrawable(svg.CreatePictureDrawable());
        }
        /// <summary>
        /// ShowFavBar and HideFavBar only set _favIsVisible; the scroll handlers check that flag so
        /// each one runs only on a change of state.
        /// </summary>
        private void ShowFavBar()
        {
            _favIsVisible = true;
        }

        private bool _favIsVisible = true;

        public void HideFavBar()
        {
            _favIsVisible = false;
        }

        /// <summary>
        /// Runs on every scroll callback. While _scrollDistance is 1 or less, which is true on the
        /// first call since it starts at 0, it resets the flag to visible and the direction to
        /// down, and stores the header layout's height. When the direction is down, the flag is set
        /// visible. Otherwise the flag is cleared, and more data is requested once EndOfListReached
        /// holds for this list.
        /// </summary>
        private void HandleScroll(object sender, AbsListView.ScrollEventArgs e)
        {
            if (_scrollDistance <= 1) { _favIsVisible = true; _isScrollingDown = true; _scrollDistance = _favLayout.Height; }
            if (_isScrollingDown) { if (!_favIsVisible) { ShowFavBar(); } }
            else 
            {
                if (!_isScrollingDown)
                {
                    if (_favIsVisible) { HideFavBar(); }
                    if (e.View.Id == _detailListView.Id && EndOfListReached()) { FetchMoreData(); }
                }
            }
        }

        /// <summary>
        /// Starts at 0 and is used only as the reset trigger in HandleScroll; it keeps the header
        /// height from the first scroll callback on.
        /// </summary>
        private float _scrollDistance;
        private bool _isScrollingDown;
        /// <summary>
        /// First visible list position as of the last touch or fling state change; it starts at 0.
        /// </summary>
        private int _lastTopVisibleItem;

        /// <summary>
        /// Only TouchScroll and Fling are handled; Idle changes nothing. When the first visible
        /// position grows (for example from 3 to 5), _isScrollingDown becomes false and the flag is
        /// hidden. When it shrinks, _isScrollingDown becomes true, the flag is shown, and more data
        /// is fetched if the end is reached. An equal position changes no flags, but the position
        /// is stored in all cases.
        /// </summary>
        private void HandleScrollStateChanged(object sender, AbsListView.ScrollStateChangedEventArgs e)
        {
            if (e.View.Id == _detailListView.Id)
            {
                switch (e.ScrollState)
                {
                    case ScrollState.TouchScroll:
                    case ScrollState.Fling:
                        var firstVisibleItem = _detailListView.FirstVisiblePosition;
                        if (firstVisibleItem > _lastTopVisibleItem)
                        {
                            _isScrollingDown = false;
                            if (_favIsVisible) { HideFavBar(); }
                        }
                        else if (firstVisibleItem < _lastTopVisibleItem)
                        {
                            _isScrollingDown = true;
                            if (!_favIsVisible) { ShowFavBar(); }
                            if (EndOfListReached())
                            {
                                FetchMoreData();
                            }
                        }
 
                        _lastTopVisibleItem = firstVisibleItem;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns true only when the adapter's last position is the last visible one and the last
        /// child's bottom edge lies within the list's height. For example, with 20 items,
        /// LastVisiblePosition 19 and a bottom at 800 in a list 900 high, it returns true. With no
        /// children, GetChildAt(-1) returns null, so it returns false.
        /// </summary>
        private bool EndOfListReached()
        {
            var lastView = _detailListView.GetChildAt(_detailListView.ChildCount - 1);
            var adapter = _detailListView.Adapter;
            if (_detailListView.LastVisiblePosition == adapter.Count - 1 && lastView != null && lastView.Bottom <= _detailListView.Height)
            {
                return true;
            }
            return false;
        }
        private void FetchMoreData()
        {
            // Nothing is requested when the view model is null; otherwise the view model's
            // ShowMoreCommand loads further trips.
            ViewModel?.ShowMoreCommand.Execute();
        }
    }
}
