/*
 * Shows a detail card for one favourite inside the navigation activity's dialog frame.
 * OnCreateView inflates the layout with binding, caches the child views and wires button clicks
 * that run view-model commands and then clear the parent map's selected annotation. It then
 * applies a binding set and draws the icon image. UpdateBindings writes the status colour, texts
 * and ignition indicator directly from a view model, and InitialiseImages calls it before building
 * the SVG icon. ShareClick fills the parent map's shared ShareInfo and raises its share
 * interaction. DataContext is cast to FavouriteViewModel throughout, so it must hold one before
 * the view is created.
 */
using System;
using System.Globalization;
using System.Linq;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Com.Sollaza.Svgandroid;

using FFImageLoading.Cross;

using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Core.ViewModels.Favourites;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Extensions;
using TalsaTix.Fleet.Droid.Helpers;

using MvvmCross;
using MvvmCross.Combiners;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Plugin.Visibility;

using AndroidX.ConstraintLayout.Widget;

namespace TalsaTix.Fleet.Droid
{
    /// <summary>
    /// Places the fragment in dialog_frame under the NavigationContainerViewModel host and adds it
    /// to the back stack, so Back removes the card.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.dialog_frame, addToBackStack: true)]
    public class FavouriteFragment : MvxFragment, View.IOnClickListener
    {
        private LinearLayout _backgroundStatus;
        private MvxCachedImageView _profilePic;
        private ImageView _followImageView;
        private TextView _name;
        private TextView _description;
        private TextView _position;
        private TextView _timestamp;
        private ImageView _carPic;
        private TextView _maxSpeed;
        private TextView _direction;
        private ImageView _ignitionStatus;
        private View _view;
        private FrameLayout _fragmentFrame;
        /// <summary>
        /// Holds the follow state last drawn by FollowImage; starting false means a first bound
        /// value of false leaves the image untouched, while true swaps it.
        /// </summary>
        private bool _follow = false;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Must run before BindingInflate so the inflated views bind against this fragment's
            // DataContext.
            this.EnsureBindingContextIsSet();
            _view = this.BindingInflate(Resource.Layout.Favourite, null);

            // Host has to be a NavigationActivity; with any other host the "as" cast yields null
            // and reading DialogFrame throws.
            _fragmentFrame = (Host as Views.Navigation.NavigationActivity).DialogFrame;
            _backgroundStatus = _view.FindViewById<LinearLayout>(Resource.Id.backgroundTopStatusLayout);
            _profilePic = _view.FindViewById<MvxCachedImageView>(Resource.Id.profilePic);
            _followImageView = _view.FindViewById<ImageView>(Resource.Id.followImageView);
            _name = _view.FindViewById<TextView>(Resource.Id.nameText);
            _description = _view.FindViewById<TextView>(Resource.Id.descriptionText);
            _position = _view.FindViewById<TextView>(Resource.Id.positionText);
            _timestamp = _view.FindViewById<TextView>(Resource.Id.timeStampText);
            _carPic = _view.FindViewById<ImageView>(Resource.Id.carPic);
            _maxSpeed = _view.FindViewById<TextView>(Resource.Id.speedText);
            _direction = _view.FindViewById<TextView>(Resource.Id.directionText);
            _ignitionStatus = _view.FindViewById<ImageView>(Resource.Id.ignitionStatusImageView);


            var shareButton = _view.FindViewById<ImageButton>(Resource.Id.shareButton);
            var navigateToLocationButton = _view.FindViewById<ImageButton>(Resource.Id.navigateButton);
            var notificationButton = _view.FindViewById<ImageButton>(Resource.Id.watchButton);
            // Looks up the same view id as _followImageView, so both names refer to one view.
            var followButton = _view.FindViewById<ImageView>(Resource.Id.followImageView);
            var lastSeenButton = _view.FindViewById<ImageView>(Resource.Id.LastSeenButton);

            shareButton.Click += (a,b) => { this.ShareClick(); };
            navigateToLocationButton.Click += (a, b) => { this.OpenNavigationApp(); };
            // Runs the notification command with a null parameter, then clears the map's selected
            // annotation.
            notificationButton.Click += (a,b) => {
                ((FavouriteViewModel)DataContext).NotificationCommand.Execute(null);
                ((FavouriteViewModel)DataContext).ParentMapViewModel.UnselectAnnotation();
            };
            // Toggles the trail, then clears the map selection in the same way as the notification
            // button.
            lastSeenButton.Click += (a, b) => {
                ((FavouriteViewModel)DataContext).ToggleActiveTrailCommand.Execute();
                ((FavouriteViewModel)DataContext).ParentMapViewModel.UnselectAnnotation();
            };

            var favouriteSet = CreateBindingSet<FavouriteFragment, FavouriteViewModel>();
            favouriteSet.Bind(_profilePic).For(v => v.BindAssetImage()).To(vm => vm.Instance);
            // Binds to this fragment's FollowImage property, so IsFollowed changes swap the follow
            // icon through its setter.
            favouriteSet.Bind(this).For(v => v.FollowImage).To(vm => vm.IsFollowed);
            favouriteSet.Bind(_name).For(v => v.Text).To(vm => vm.Name);
            favouriteSet.Bind(_description).For(v => v.Text).To(vm => vm.Description);
            favouriteSet.Bind(_position).For(v => v.Text).To(vm => vm.Address);
            favouriteSet.Bind(_timestamp).For(v => v.Text).To(vm => vm.LastSeen);
            // The MvvmCross visibility converter turns false into Gone, so the timestamp also
            // frees its layout space.
            favouriteSet.Bind(_timestamp).For(v => v.Visibility).To(vm => vm.IsLastSeenVisible).WithConversion<MvxVisibilityValueConverter>();
            favouriteSet.Bind(_maxSpeed).For(v => v.Text).To(vm => vm.MaxSpeed);
            favouriteSet.Bind(_direction).For(v => v.Text).To(vm => vm.Direction);
            // The inverted converter hides the notification button when IsDriver is true.
            favouriteSet.Bind(notificationButton).For(v => v.Visibility).To(vm => vm.IsDriver).WithConversion<MvxInvertedVisibilityValueConverter>();
            favouriteSet.Bind(followButton).For(v => v.BindClick()).To(vm => vm.FollowCommand);
            favouriteSet.Bind(followButton).For(v => v.BindDrawableName()).To(vm => vm.FollowDrawable);
            favouriteSet.Bind(lastSeenButton).For(v => v.BindDrawableName()).To(vm => vm.ActiveTrailDrawable);

            // Activates every binding declared above, so all Bind calls must come before this.
            favouriteSet.Apply();

            // Reads DataContext directly and sets values without bindings, so it runs once the
            // context is in place.
            InitialiseImages();

            return _view;
        }

        private void OpenNavigationApp()
        {
            // Skips navigation when either coordinate is exactly zero; latitude 0 with longitude
            // 10, for example, also does nothing.
            if (((FavouriteViewModel)DataContext).Location.Latitude != 0 && ((FavouriteViewModel)DataContext).Location.Longitude != 0)
            {
                // InvariantCulture keeps a dot as decimal separator, so 51.5 and -0.12 give
                // q=51.5,-0.12 in any device locale.
                Android.Net.Uri gmmIntentUri = Android.Net.Uri.Parse(string.Format(CultureInfo.InvariantCulture, "google.navigation:q={0},{1}", ((FavouriteViewModel)DataContext).Location.Latitude, ((FavouriteViewModel)DataContext).Location.Longitude));
                var mapIntent = new Intent(Intent.ActionView, gmmIntentUri);
                try
                {
                    // With no app to handle the intent, StartActivity throws; the empty catch
                    // makes the tap do nothing.
                    StartActivity(mapIntent);
                }
                catch (Exception)
                {
                }
            }
        }

        private void InitialiseImages()
        {
            // Called outside the try block, so an exception here, such as an unknown
            // MovementStatus, escapes OnCreateView.
            UpdateBindings(DataContext as FavouriteViewModel);

            try
            {
                // Software layering makes the view draw the SVG picture drawable without hardware
                // acceleration.
                _carPic.SetLayerType(LayerType.Software, null);
                _carPic.SetBackgroundColor(Android.Graphics.Color.White);

                // Drivers always get the "person" icon and "grey" colour; other favourites use the
                // view model's Icon and IconColor keys.
                string favIconKey = (DataContext as FavouriteViewModel).IsDriver ? "person" : (DataContext as FavouriteViewModel).Icon;
                string favIconColorKey = (DataContext as FavouriteViewModel).IsDriver ? "grey" : (DataContext as FavouriteViewModel).IconColor;

                // Takes the first entry whose key matches; with no match it falls back to the
                // default icon.
                string file = Utilities.AssetIcon.AssetIcons().Where(s => s.Key == favIconKey).Select(s => s.Value).FirstOrDefault() ?? Utilities.AssetIcon.DefaultAssetIcon.Value;

                // HexNumber parsing keeps the eight digits as raw bits, so the leading FF alpha
                // gives an opaque ARGB value stored as a negative int.
                int aRGBBackgroundColour = Int32.Parse("FF231f20", System.Globalization.NumberStyles.HexNumber);
                string rgbColour = Utilities.AssetIcon.AssetIconColours().Where(s => s.Key == favIconColorKey).Select(s => s.Value).FirstOrDefault() ?? Utilities.AssetIcon.DefaultAssetIconColour.Value;
                // A colour value that is not valid hex, or too long for an int, throws and is
                // caught below, leaving the white background with no image.
                int aRGBColour = Int32.Parse(rgbColour, System.Globalization.NumberStyles.HexNumber);

                SVG svg = Com.Sollaza.Svgandroid.SVGParser.GetSVGFromAsset(Activity.Assets, file, aRGBBackgroundColour, aRGBColour); //type of outline and inner colour/colour behind icon
                if ((DataContext as FavouriteViewModel).IsDriver)
                {
                    // The casts assume a LinearLayout parent; sizes are raw pixels, not dp.
                    LinearLayout.LayoutParams lp = (LinearLayout.LayoutParams)_carPic.LayoutParameters;
                    lp.Width = 55;
                    lp.Height = 55;
                    _carPic.LayoutParameters = lp;
                }

                // On tablets this runs after the driver block, so a driver on a tablet ends at 30
                // by 30.
                var applicationConfiguration = Mvx.Resolve<TalsaTix.Fleet.Utilities.Platform.Application.IApplicationConfiguration>();
                if (applicationConfiguration.GetDeviceType() == TalsaTix.Fleet.Common.DeviceType.Tablet)
                {
                    LinearLayout.LayoutParams lp = (LinearLayout.LayoutParams)_carPic.LayoutParameters;
                    lp.Width = 30;
                    lp.Height = 30;
                    _carPic.LayoutParameters = lp;
                }


                // Reached only when every earlier step succeeded; any failure above skips setting
                // the image.
                _carPic.SetImageDrawable(svg.CreatePictureDrawable());
            }
            catch (Exception)
            {
            }
        }

        public void UpdateBindings(FavouriteViewModel fav)
        {
            // A null status leaves the background unchanged; Enum.Parse is case-sensitive and
            // throws for a name that is not in MovingStatus.
            if (fav.MovementStatus != null)
            {
                switch ((MovingStatus)Enum.Parse(typeof(MovingStatus), fav.MovementStatus))
                {
                    case MovingStatus.Idle:
                        _backgroundStatus.SetBackgroundResource(Resource.Color.status_idle);
                        break;
                    case MovingStatus.Stopped:
                        _backgroundStatus.SetBackgroundResource(Resource.Color.status_stopped);
                        break;
                    case MovingStatus.Moving:
                        _backgroundStatus.SetBackgroundResource(Resource.Color.status_moving);
                        break;
                }
            }

            // Repeats values that the bindings also set, so calling this refreshes the card
            // directly from the given view model.
            _position.Text = fav.Address;
            _timestamp.Text = fav.LastSeen;
            _timestamp.Visibility = fav.IsLastSeenVisible ? ViewStates.Visible : ViewStates.Gone ;

            _maxSpeed.Text = fav.MaxSpeed;
            _direction.Text = fav.Direction;
            // Looks the view up again on every call and overwrites the cached field.
            _ignitionStatus = _view.FindViewById<ImageView>(Resource.Id.ignitionStatusImageView);
            // Matches "on" anywhere after lowering case, so "On" gives the green circle while
            // "Off" or null gives red.
            var drawable = (DataContext as FavouriteViewModel).IgnitionStatus != null && (DataContext as FavouriteViewModel).IgnitionStatus.ToLowerInvariant().Contains("on") ? Resource.Drawable.circle_green : Resource.Drawable.circle_red;
            _ignitionStatus.SetBackgroundResource(drawable);
        }

        public long FavId
        {
            // Throws an invalid cast exception if DataContext is not a FavouriteViewModel.
            get { return ((FavouriteViewModel)DataContext).FavouriteId; }
        }

        public bool FollowImage
        {
            get { return _follow; }
            set
            {
                // Only redraws when the value changes, so repeated bindings of the same state
                // leave the image alone.
                if (_follow != value)
                {
                    _follow = value;
                    if (_follow)
                    {
                        _followImageView.SetImageResource(Resource.Drawable.btn_followed);
                    }
                    else
                    {
                        _followImageView.SetImageResource(Resource.Drawable.btn_follow);
                    }
                }
            }
        }

        public void ShareClick()
        {
            if (!(ViewModel is FavouriteViewModel vm))
            {                
               return;
            }

            // ShareInfo belongs to the parent map view model and is changed in place, so values
            // from any earlier share are overwritten.
            var shareInfo = (DataContext as FavouriteViewModel).ParentMapViewModel.ShareInfo;

            shareInfo.FavouriteId = vm.FavouriteId;
            (DataContext as FavouriteViewModel).ParentMapViewModel.ShareInfo.AssociatedName = vm.AssociatedName;
            shareInfo.IsDriver = vm.IsDriver;
            shareInfo.FavouritePosition = vm.Position;
            // All ShareInfo fields are written before the interaction is raised on the last line.
            shareInfo.MapContentType = MapContentType.Favourite;
            (DataContext as FavouriteViewModel).ParentMapViewModel.ShareInfo.MapShareType = TalsaTix.Fleet.Common.Enums.MapShareType.ShareMovement;
            (DataContext as FavouriteViewModel).ParentMapViewModel.ShareInteraction.Raise();
        }

        /// <summary>
        /// Hide the keyboard when click out of the EditText
        /// </summary>
        /// <param name="v"></param>
        public void OnClick(View v)
        {
            // Leaves the keyboard open when the tapped view is itself an EditText.
            if (!(v is EditText))
            {
                // Uses the tapped view's window token with no flags to close the soft keyboard.
                InputMethodManager imm = (InputMethodManager)Activity.GetSystemService(Context.InputMethodService);
                imm.HideSoftInputFromWindow(v.WindowToken, 0);
            }
        }
    }
}
