/*
 * Shows one trip's details, such as times, distance, addresses and fuel figures, by inflating a
 * layout and binding its views to the trip view model through one MvvmCross binding set. The
 * status ellipse is coloured once from the data context's movement status, and the share button
 * forwards to the parent map view model. The fuel icon and count colour is set through a fragment
 * property that the binding set feeds. That property's setter looks views up in the inflated root,
 * so the root must be assigned before the bindings are applied.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using FFImageLoading.Cross;
using TalsaTix.Fleet.Common;
using TalsaTix.Fleet.Common.Enums;
using TalsaTix.Fleet.Common.Models;
using TalsaTix.Fleet.Core;
using TalsaTix.Fleet.Core.Converters;
using TalsaTix.Fleet.Core.ViewModels.Navigation;
using TalsaTix.Fleet.Droid.Views;
using TalsaTix.Fleet.Droid.Views.Navigation;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace TalsaTix.Fleet.Droid.Views
{
    /// <summary>
    /// Shown inside the dialog_frame container of the navigation container screen.
    /// </summary>
    [MvxFragmentPresentation(typeof(NavigationContainerViewModel), Resource.Id.dialog_frame, true)]

    public class TripFragment : MvxFragment
    {
        /// <summary>
        /// Kept as a field because InitialiseImages sets its background after the bindings are
        /// applied.
        /// </summary>
        LinearLayout backgroundStatus;
        /// <summary>
        /// Root of the inflated layout, kept so the ExceedsTargetedFuel setter can find the fuel
        /// views after OnCreateView has returned.
        /// </summary>
        private Android.Views.View view;
        FrameLayout fragmentFrame;
        private ImageButton shareButton;
        /// <summary>
        /// Backing value for ExceedsTargetedFuel.
        /// </summary>
        private bool _exceedsTargetedFuel;

        public override Android.Views.View OnCreateView(Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            // The binding context must exist before BindingInflate and CreateBindingSet, because
            // both attach bindings to it.
            this.EnsureBindingContextIsSet();
            view = this.BindingInflate(Resource.Layout.fragment_route_item, null);

            // Holds the hosting activity's dialog frame, the container this fragment is presented
            // in.
            fragmentFrame = (Host as NavigationActivity).DialogFrame;

            MvxCachedImageView avatar = view.FindViewById<MvxCachedImageView>(Resource.Id.fragment_route_item_avatar);
            TextView deviceUser = view.FindViewById<TextView>(Resource.Id.fragment_route_item_device_user);
            TextView deviceUserLabel = view.FindViewById<TextView>(Resource.Id.fragment_route_item_device_user_label);
            TextView title = view.FindViewById<TextView>(Resource.Id.fragment_route_item_title);
            TextView driverName = view.FindViewById<TextView>(Resource.Id.fragment_route_item_driver_name);
            TextView driverKm = view.FindViewById<TextView>(Resource.Id.fragment_route_item_driver_km);
            TextView odometer = view.FindViewById<TextView>(Resource.Id.fragment_route_item_odometer);
            TextView speed = view.FindViewById<TextView>(Resource.Id.fragment_route_item_speed);
            TextView duration = view.FindViewById<TextView>(Resource.Id.fragment_route_item_duration);
            TextView startLocation = view.FindViewById<TextView>(Resource.Id.fragment_route_item_start_location);
            TextView endLocation = view.FindViewById<TextView>(Resource.Id.fragment_route_item_end_location);
            shareButton = view.FindViewById<ImageButton>(Resource.Id.fragment_route_item_share_button);
            shareButton.Click += (sender, e) => ShareClick();

            TextView startLabel = view.FindViewById<TextView>(Resource.Id.fragment_route_item_start_time_label);
            TextView endLabel = view.FindViewById<TextView>(Resource.Id.fragment_route_item_end_time_label);

            backgroundStatus = view.FindViewById<LinearLayout>(Resource.Id.fragment_route_item_driver_status_background);
            var calculations = view.FindViewById<LinearLayout>(Resource.Id.fragment_route_item_calculations);
            var fuelCostIcon = view.FindViewById<ImageView>(Resource.Id.fragment_route_item_fuel_cost_icon);
            var fuelCount = view.FindViewById<TextView>(Resource.Id.fragment_route_item_fuel_cost_count);
            var fuelAndYardLayout = view.FindViewById<LinearLayout>(Resource.Id.fragment_route_item_fuel_yard_layout);
            var nearestYardAddress = view.FindViewById<TextView>(Resource.Id.fragment_route_item_nearest_yard_address);
            var exceededFuelLayout = view.FindViewById<LinearLayout>(Resource.Id.fragment_route_item_exceeded_fuel_layout);
            var exceededFuelArrow = view.FindViewById<ImageView>(Resource.Id.fragment_route_item_exceeded_fuel_arrow);


            var set = this.CreateBindingSet<TripFragment, TripViewModel>();

            // Set once rather than bound, so only trips that are drivers when the view is created
            // get the avatar placeholder while the image loads.
            avatar.LoadingPlaceholderImagePath = (ViewModel as ITripBaseModel).IsDriver ? "res:avatar" : "";

            set.Bind(avatar).For(v => v.ImagePath).To(tripvm => tripvm.ImageUrl);
            set.Bind(deviceUser).For(v => v.Text).To(tripvm => tripvm.Name);
            set.Bind(deviceUserLabel).For(v => v.Text).To(tripvm => tripvm.AssociatedName);
            set.Bind(title).For(v => v.Text).To(tripvm => tripvm.TripStartTime);
            set.Bind(driverName).For(v => v.Text).To(tripvm => tripvm.TripEndTime);
            set.Bind(driverKm).For(v => v.Text).To(tripvm => tripvm.DisplayDistance);
            set.Bind(odometer).For(v => v.Text).To(tripvm => tripvm.DisplayOdometer);
            set.Bind(speed).For(v => v.Text).To(tripvm => tripvm.DisplayMaxSpeed);
            set.Bind(duration).For(v => v.Text).To(tripvm => tripvm.Duration);
            set.Bind(startLocation).For(v => v.Text).To(tripvm => tripvm.StartAddress);
            set.Bind(endLocation).For(v => v.Text).To(tripvm => tripvm.EndAddress);
            set.Bind(startLabel).For(v => v.Text).To(tripvm => tripvm.TripStartTimeLabel);
            set.Bind(endLabel).For(v => v.Text).To(tripvm => tripvm.TripEndTimeLabel);
            // MvvmCross follows the Classification.Name property path, so the text updates when
            // either Classification or its Name changes.
            set.Bind(nearestYardAddress).For(v => v.Text).To(tripvm => tripvm.Classification.Name);
            // The exceeded-fuel row is visible only while the view model reports read permission.
            set.Bind(exceededFuelLayout).For(v => v.BindVisible()).To(tripvm => tripvm.HasReadPermission);
            // The inverted converter hides the calculations block when the shared context is
            // light, and shows it otherwise.
            set.Bind(calculations).For(v => v.BindVisible()).To(vm => vm.SharedContext.IsLight).WithConversion(new InvertedBooleanValueConverter(), null);
            // One value drives the icon's visibility, the count's text and the count's visibility,
            // so all three appear and disappear together.
            set.Bind(fuelCostIcon).For(v => v.BindVisible()).To(tripvm => tripvm.DisplayFuelConsumption);
            set.Bind(fuelCount).For(v => v.Text).To(tripvm => tripvm.DisplayFuelConsumption);
            set.Bind(fuelCount).For(v => v.BindVisible()).To(tripvm => tripvm.DisplayFuelConsumption);
            // Binds to this fragment's own property, so each change reaches the setter, which
            // swaps the fuel icon and text colour.
            set.Bind(this).For(v => v.ExceedsTargetedFuel).To(vm => vm.ExceedsTargetedFuel);
            // Maps the driver flag to an arrow drawable: a driver trip (true) shows
            // icon_arrow_down, and any other trip (false) shows icon_arrow_up.
            set.Bind(exceededFuelArrow).For(v => v.BindDrawableId()).To(tripvm => tripvm.IsDriver).WithDictionaryConversion(new System.Collections.Generic.Dictionary<bool, int>() { [false] = Resource.Drawable.icon_arrow_up, [true] = Resource.Drawable.icon_arrow_down });

            // Nothing reaches the views before Apply; the ExceedsTargetedFuel setter can run here,
            // which is why view is assigned first.
            set.Apply();

            // No binding controls this layout, so it stays gone for the life of the view.
            fuelAndYardLayout.Visibility = ViewStates.Gone;
            // Runs once at creation, so later changes to MovementStatus do not restyle the
            // ellipse.
            InitialiseImages();

            return view;
        }

        /// <summary>
        /// Parses the context's MovementStatus text into MovingStatus; a null status counts as
        /// Stopped. Enum.Parse is case-sensitive here and throws on text that names no member. A
        /// numeric string that matches no member reaches the default branch and leaves the
        /// background as inflated. For example, "Idling" selects background_ellipse_idling.
        /// </summary>
        void InitialiseImages()
        {


            switch (((ITripBaseModel)DataContext).MovementStatus != null ? (MovingStatus)Enum.Parse(typeof(MovingStatus), ((ITripBaseModel)DataContext).MovementStatus) : MovingStatus.Stopped)
            {
                case MovingStatus.Moving:
                    backgroundStatus.SetBackgroundResource(Resource.Drawable.background_ellipse_moving);
                    break;
                case MovingStatus.Idling:
                    backgroundStatus.SetBackgroundResource(Resource.Drawable.background_ellipse_idling);
                    break;
                case MovingStatus.Stopped:
                    backgroundStatus.SetBackgroundResource(Resource.Drawable.background_ellipse_stopped);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The share type is set before Raise, so whatever handles the interaction reads
        /// TripShareButton and not a type left over from an earlier share.
        /// </summary>
        public void ShareClick()
        {
            ((ITripBaseModel)DataContext).ParentMapViewModel.ShareInfo.MapShareType = MapShareType.TripShareButton;
            ((ITripBaseModel)DataContext).ParentMapViewModel.ShareInteraction.Raise();
        }

        /// <summary>
        /// Setter is driven by the binding on ExceedsTargetedFuel. True gives the exceeds icon with
        /// orange text, and false gives the below icon with green text.
        /// </summary>
        public bool ExceedsTargetedFuel
        {
            get
            {
                return _exceedsTargetedFuel;
            }
            set
            {
                _exceedsTargetedFuel = value;
                // Views are looked up again on each set instead of being cached in fields; this
                // needs view to be non-null.
                var imageView = view.FindViewById<ImageView>(Resource.Id.fragment_route_item_fuel_cost_icon);
                var textView = view.FindViewById<TextView>(Resource.Id.fragment_route_item_fuel_cost_count);
                if (_exceedsTargetedFuel)
                {
                    imageView.SetImageResource(Resource.Drawable.fragment_route_exceeds_fuel_icon);
                    // The colour is resolved through the attached Activity, so the setter relies
                    // on the fragment being attached when the binding pushes a value.
                    textView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.TalsaTix_fleet_orange_100)));
                }
                else
                {
                    imageView.SetImageResource(Resource.Drawable.fragment_route_bellow_fuel_icon);
                    textView.SetTextColor(new Android.Graphics.Color(ContextCompat.GetColor(Activity, Resource.Color.TalsaTix_fleet_green_left)));
                }

            }
        }

    }
}
